#pragma warning disable 1591

namespace Editing.Web
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Windows.Ria.Data;
    using System.Web.Ria.Data;


    /// <summary>
    /// Represents the DomainContext corresponding to domain service 'Editing.Web.CategoryService'.
    /// </summary>
    public sealed class CategoryContext : DomainContext
    {

        /// <summary>
        /// Shared empty queryable that holds no data; it only serves as the root for composing
        /// queries passed to LoadCategories.
        /// </summary>
        private static IQueryable<Category> _CategoriesQuery = new Category[0].AsQueryable();

        /// <summary>
        /// Initializes a new instance of the <see cref="CategoryContext"/> class.
        /// </summary>
        public CategoryContext() : 
                base(new HttpDomainClient(new System.Uri("DataService.axd/Editing-Web-CategoryService/", System.UriKind.Relative)))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CategoryContext"/> class with the
        /// specified Uri.
        /// </summary>
        /// <param name="serviceUri">
        /// The <see cref="System.Uri"/> of the domain service.
        /// </param>
        public CategoryContext(System.Uri serviceUri) : 
                base(new HttpDomainClient(serviceUri))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CategoryContext"/> class with the
        /// specified <see cref="DomainClient"/>.
        /// </summary>
        /// <param name="domainClient">
        /// The <see cref="DomainClient"/> instance used to communicate with the service.
        /// </param>
        public CategoryContext(DomainClient domainClient) : 
                base(domainClient)
        {
        }

        /// <summary>
        /// Gets an <see cref="EntityList{T}"/> of <see cref="Category"/> entities
        /// that have been loaded into this <see cref="DomainContext"/>.
        /// </summary>
        public EntityList<Category> Categories
        {
            get
            {
                // Returns the Category list created by CategoryContextEntityContainer, which the
                // page binds to and which loads fill.
                return this.Entities.GetEntityList<Category>();
            }
        }

        /// <summary>
        /// Gets an empty query over <see cref="Category"/> entities that can be composed
        /// and passed to a LoadCategories method.
        /// </summary>
        public static IQueryable<Category> CategoriesQuery
        {
            get
            {
                // Always the same empty instance; LINQ operators applied to it build new queries
                // and leave it unchanged.
                return _CategoriesQuery;
            }
        }

        /// <summary>
        /// Asynchronously loads a collection of <see cref="Category"/> entities using the 'GetCategories' query.
        /// </summary>
        /// <param name="query">
        /// The query to execute, if any.  If this parameter is not supplied or is null a default query
        /// will be used.
        /// </param>
        /// <param name="mergeOption">
        /// A value indicating how the results will be merged with existing objects in the cache
        /// (default is <see cref="MergeOption.KeepCurrentValues">KeepCurrentValues</see>).
        /// </param>
        /// <param name="userState">
        /// An optional user-defined object that uniquely identifies the asynchronous operation.
        /// </param>
        [LoadMethod(typeof(Category))]
        public void LoadCategories(IQueryable<Category> query, MergeOption mergeOption, object userState)
        {
            // Load is asynchronous and returns before any entity arrives, and results are merged
            // into Categories. "GetCategories" must match the query name on the service, and null
            // is passed because that query takes no parameters.
            this.Load("GetCategories", null, query, mergeOption, userState);
        }

        /// <summary>
        /// Asynchronously loads a collection of <see cref="Category"/> entities using the 'GetCategories' query.
        /// </summary>
        [LoadMethod(typeof(Category))]
        public void LoadCategories()
        {
            // KeepCurrentValues leaves unsubmitted local edits in place when a reload brings back
            // the same entities.
            this.LoadCategories(null, MergeOption.KeepCurrentValues, null);
        }

        /// <summary>
        /// Asynchronously loads a collection of <see cref="Category"/> entities using the 'GetCategories' query.
        /// </summary>
        /// <param name="query">
        /// The query to execute, if any.  If this parameter is not supplied or is null a default query
        /// will be used.
        /// </param>
        /// <param name="userState">
        /// An optional user-defined object that uniquely identifies the asynchronous operation.
        /// </param>
        [LoadMethod(typeof(Category))]
        public void LoadCategories(IQueryable<Category> query, object userState)
        {
            // Same as the full overload, with the default merge option.
            this.LoadCategories(query, MergeOption.KeepCurrentValues, userState);
        }

        protected override EntityContainer CreateEntityContainer()
        {
            // The container decides which entity lists exist and which operations they allow; this
            // context holds only Category.
            return new CategoryContextEntityContainer();
        }

        /// <summary>
        /// Contains an <see cref="EntityContainer"/> with the entity types exposed by the 'Editing.Web.CategoryService' domain service.
        /// </summary>
        /// <remarks>
        /// This is used by the <see cref="DomainContext.CreateEntityContainer" /> method and normally should not be used elsewhere.
        /// </remarks>
        internal sealed class CategoryContextEntityContainer : EntityContainer
        {

            public CategoryContextEntityContainer()
            {
                // All three operations are allowed because the page adds, edits and removes
                // categories through this list; leaving a flag out would make the matching list
                // operation fail.
                this.CreateEntityList<Category>(EntityListOperations.Add | EntityListOperations.Edit | EntityListOperations.Remove);
            }
        }
    }
}

#pragma warning restore 1591
