using System;
using System.Windows;

// Starts the app in the stand-in Silverlight host on the page of the site given.
SilverlightHost.Run<Editing.App>(new Uri(args[0]));
