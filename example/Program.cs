// Starts the app in the stand-in Silverlight host on the page of the site given.
System.Windows.SilverlightHost.Run<Editing.App>(new System.Uri(args[0]));
