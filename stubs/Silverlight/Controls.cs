// Stand-in for Silverlight's controls; nothing is drawn.
using System.Collections;
using System.Collections.Specialized;

namespace System.Windows.Controls;

public class SelectionChangedEventArgs : RoutedEventArgs
{
    public IList AddedItems { get; internal set; }
}

public class UserControl : FrameworkElement
{
}

public class StackPanel : FrameworkElement
{
}

public class TextBlock : FrameworkElement
{
    public string Text { get; set; } = "";
}

public class TextBox : FrameworkElement
{
    public string Text { get; set; } = "";
}

public class Button : FrameworkElement
{
    public event EventHandler<RoutedEventArgs> Click;

    internal void OnClick() => this.Click?.Invoke(this, new RoutedEventArgs());
}

public class ComboBox : FrameworkElement
{
    private IEnumerable itemsSource;
    private object selectedItem;

    public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

    public string DisplayMemberPath { get; set; }

    public IEnumerable ItemsSource
    {
        get => this.itemsSource;
        set
        {
            this.itemsSource = value;
            if (value is INotifyCollectionChanged source)
            {
                source.CollectionChanged += (sender, e) =>
                {
                    if (e.OldItems != null && e.OldItems.Contains(this.selectedItem))
                    {
                        this.SelectedItem = null;
                    }
                };
            }
        }
    }

    public object SelectedItem
    {
        get => this.selectedItem;
        set
        {
            this.selectedItem = value;
            // SelectionChanged fires on every set, even with the same item, and carries no
            // RemovedItems. Silverlight fires it only when the selection actually changes.
            this.SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { AddedItems = value == null ? new object[0] : new[] { value } });
        }
    }

    internal string Show(object item) => Convert.ToString(item.GetType().GetProperty(this.DisplayMemberPath).GetValue(item));
}
