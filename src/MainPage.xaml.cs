/*
 * Provides a category editor. One CategoryContext is shared by every handler: its Categories list
 * feeds the combo box, and the constructor starts the load. Selecting an item copies its ID, name
 * and description into text boxes. Update, insert and delete apply those text boxes to the cached
 * list and then submit the changes through the same context.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Editing.Web;

namespace Editing
{
    public partial class MainPage : UserControl
    {
        private CategoryContext context = new CategoryContext();
        public MainPage()
        {
            InitializeComponent();
            // The list is bound before loading starts, so items appear in the combo box as the
            // asynchronous load fills it.
            cmbCategories.ItemsSource = context.Categories;
            context.LoadCategories();
        }

        private void cmbCategories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0 && e.AddedItems[0] != null)
            {
                var c = (Category)e.AddedItems[0];
                this.txtCategoryID.Text = c.CategoryID.ToString();
                this.txtCategoryName.Text = c.CategoryName;
                this.txtCategoryDescription.Text = c.Description;
            }
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.txtCategoryID.Text))
            {
                // Single throws unless exactly one loaded category has the typed ID, and
                // Convert.ToInt32 throws if the box holds text that is not a number.
                var c = context.Categories.Single(cat => cat.CategoryID ==
                    System.Convert.ToInt32(this.txtCategoryID.Text));
                c.CategoryName = this.txtCategoryName.Text;
                c.Description = this.txtCategoryDescription.Text;
            }
            context.SubmitChanges();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (this.cmbCategories.SelectedItem == null)
            {
                return;
            }
            // The selected entity is removed from the cached list first, so SubmitChanges sends it
            // as a delete before the list is reloaded.
            context.Categories.Remove((Category)this.cmbCategories.SelectedItem);
            context.SubmitChanges();
            context.LoadCategories();
            this.txtCategoryDescription.Text = "";
            this.txtCategoryName.Text = "";
            this.txtCategoryID.Text = "";
        }

        private void btnInsert_Click(object sender, RoutedEventArgs e)
        {
            // CategoryID is not set here, so on the client it keeps the int default of 0.
            Category c = new Category
            {
                CategoryName = this.txtCategoryName.Text,
                Description = this.txtCategoryDescription.Text
            };
            context.Categories.Add(c);
            context.SubmitChanges();
        }

    }
}
