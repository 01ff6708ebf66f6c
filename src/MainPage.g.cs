using System.Windows.Controls;

namespace Editing;

public partial class MainPage : UserControl
{
    internal StackPanel LayoutRoot;
    internal ComboBox cmbCategories;
    internal TextBlock txtCategoryID;
    internal TextBox txtCategoryName;
    internal TextBox txtCategoryDescription;
    internal Button btnUpdate;
    internal Button btnDelete;
    internal Button btnInsert;

    public void InitializeComponent()
    {
        System.Windows.Application.LoadComponent(this, new System.Uri("/Editing;component/MainPage.xaml", System.UriKind.Relative));
        this.LayoutRoot = (StackPanel)this.FindName("LayoutRoot");
        this.cmbCategories = (ComboBox)this.FindName("cmbCategories");
        this.txtCategoryID = (TextBlock)this.FindName("txtCategoryID");
        this.txtCategoryName = (TextBox)this.FindName("txtCategoryName");
        this.txtCategoryDescription = (TextBox)this.FindName("txtCategoryDescription");
        this.btnUpdate = (Button)this.FindName("btnUpdate");
        this.btnDelete = (Button)this.FindName("btnDelete");
        this.btnInsert = (Button)this.FindName("btnInsert");
    }
}
