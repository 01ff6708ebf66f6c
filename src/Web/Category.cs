/*
 * Defines the client-side Category entity, with an integer key, a name, a description and picture
 * bytes, serialized as a data contract. Every property setter follows one pattern. If the value is
 * unchanged it does nothing; otherwise it validates the new value, raises the changing
 * notification, stores the field and raises the changed notification. GetIdentity returns the key
 * field, so CategoryID identifies the entity.
 */
#pragma warning disable 1591

namespace Editing.Web
{
    using System.ComponentModel.DataAnnotations;
    using System.Windows.Ria.Data;
    using System.Runtime.Serialization;


    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Editing.Web")]
    public sealed class Category : Entity
    {
        
        private int _categoryID;
        
        private string _categoryName;
        
        private string _description;

        private byte[] _picture;

        [Key]
        [DataMember()]
        public int CategoryID
        {
            get
            {
                return this._categoryID;
            }
            set
            {
                // Skipping equal values means writing back the same number triggers no validation
                // and no change notifications.
                if ((this._categoryID != value))
                {
                    // Validation runs first, before any notification is raised or the field is
                    // stored.
                    this.ValidateProperty("CategoryID", value);
                    this.RaiseDataMemberChanging("CategoryID");
                    this._categoryID = value;
                    this.RaiseDataMemberChanged("CategoryID");
                }
            }
        }

        [DataMember()]
        public string CategoryName
        {
            get
            {
                return this._categoryName;
            }
            set
            {
                if ((this._categoryName != value))
                {
                    this.ValidateProperty("CategoryName", value);
                    this.RaiseDataMemberChanging("CategoryName");
                    this._categoryName = value;
                    this.RaiseDataMemberChanged("CategoryName");
                }
            }
        }

        [DataMember()]
        public string Description
        {
            get
            {
                return this._description;
            }
            set
            {
                if ((this._description != value))
                {
                    this.ValidateProperty("Description", value);
                    this.RaiseDataMemberChanging("Description");
                    this._description = value;
                    this.RaiseDataMemberChanged("Description");
                }
            }
        }

        [DataMember()]
        public byte[] Picture
        {
            get
            {
                return this._picture;
            }
            set
            {
                // For the byte array, != compares references. A different array with identical
                // contents therefore still counts as a change and raises both notifications.
                if ((this._picture != value))
                {
                    this.ValidateProperty("Picture", value);
                    this.RaiseDataMemberChanging("Picture");
                    this._picture = value;
                    this.RaiseDataMemberChanged("Picture");
                }
            }
        }

        /// <summary>
        /// Identity is the raw key value, so two Category objects with the same CategoryID share
        /// one identity.
        /// </summary>
        public override object GetIdentity()
        {
            return this._categoryID;
        }
    }
}

#pragma warning restore 1591
