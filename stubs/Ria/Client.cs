// Replacement for the RIA Services preview's client (System.Windows.Ria.Data).
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace System.Windows.Ria.Data;

[Flags]
public enum EntityListOperations
{
    Add = 1,
    Edit = 2,
    Remove = 4
}

public enum MergeOption
{
    KeepCurrentValues
}

public sealed class LoadMethodAttribute : Attribute
{
    public LoadMethodAttribute(Type entityType)
    {
    }
}

[DataContract]
public abstract class Entity
{
    internal EntityList List;

    // "Insert", "Update", "Delete" or nothing: what the next submit sends.
    internal string Pending;

    public abstract object GetIdentity();

    protected void ValidateProperty(string propertyName, object value)
    {
        Validator.ValidateProperty(value, new ValidationContext(this) { MemberName = propertyName });
    }

    protected void RaiseDataMemberChanging(string propertyName)
    {
        if (this.List != null)
        {
            this.List.Require(EntityListOperations.Edit);
            this.Pending = this.Pending ?? "Update";
        }
    }

    // Nothing here binds to an entity's properties.
    protected void RaiseDataMemberChanged(string propertyName)
    {
    }
}

public abstract class EntityList : IEnumerable, INotifyCollectionChanged
{
    internal readonly List<Entity> Entities = new List<Entity>();
    internal readonly List<Entity> Deleted = new List<Entity>();
    internal EntityListOperations Operations;
    internal Type EntityType;

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    // KeepCurrentValues: an entity already here stays as it is.
    internal void Merge(IEnumerable<Entity> loaded)
    {
        foreach (Entity entity in loaded.Where(l => l.GetType() == this.EntityType && !this.Entities.Any(e => Equals(e.GetIdentity(), l.GetIdentity()))))
        {
            this.Change(NotifyCollectionChangedAction.Add, entity);
        }
    }

    internal void Require(EntityListOperations operation)
    {
        if ((this.Operations & operation) == 0)
        {
            throw new InvalidOperationException("The entity list does not allow " + operation + ".");
        }
    }

    internal void Change(NotifyCollectionChangedAction action, Entity entity)
    {
        entity.List = this;
        if (action == NotifyCollectionChangedAction.Add)
        {
            this.Entities.Add(entity);
        }
        else
        {
            this.Entities.Remove(entity);
        }
        this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(action, entity));
    }

    IEnumerator IEnumerable.GetEnumerator() => this.Entities.GetEnumerator();
}

public sealed class EntityList<T> : EntityList, IEnumerable<T> where T : Entity
{
    public void Add(T entity)
    {
        this.Require(EntityListOperations.Add);
        entity.Pending = "Insert";
        this.Change(NotifyCollectionChangedAction.Add, entity);
    }

    public void Remove(T entity)
    {
        this.Require(EntityListOperations.Remove);
        // A new entity is just dropped.
        entity.Pending = entity.Pending == "Insert" ? null : "Delete";
        this.Deleted.Add(entity);
        this.Change(NotifyCollectionChangedAction.Remove, entity);
    }

    public IEnumerator<T> GetEnumerator() => this.Entities.Cast<T>().GetEnumerator();
}

public abstract class EntityContainer
{
    internal readonly List<EntityList> Lists = new List<EntityList>();

    public EntityList<T> GetEntityList<T>() where T : Entity
    {
        return this.Lists.OfType<EntityList<T>>().Single();
    }

    protected void CreateEntityList<T>(EntityListOperations operations) where T : Entity
    {
        this.Lists.Add(new EntityList<T> { Operations = operations, EntityType = typeof(T) });
    }
}

public abstract class DomainClient
{
    public abstract Task<IEnumerable<Entity>> Query(string queryName, IEnumerable<Type> entityTypes);

    // The operation is a service method such as InsertCategory.
    public abstract Task<Entity> Submit(string operation, Entity entity);
}

public sealed class HttpDomainClient : DomainClient
{
    private readonly HttpClient http = new HttpClient();

    public HttpDomainClient(Uri serviceUri) => this.http.BaseAddress = serviceUri.IsAbsoluteUri ? serviceUri : new Uri(Application.Current.Host.Source, serviceUri);

    public override async Task<IEnumerable<Entity>> Query(string queryName, IEnumerable<Type> entityTypes)
    {
        XmlReader reader = XmlReader.Create(await this.http.GetStreamAsync(queryName));
        reader.MoveToContent();
        // The root element (ArrayOfCategory) tells the entity type.
        DataContractSerializer serializer = entityTypes.Select(t => new DataContractSerializer(t.MakeArrayType())).First(s => s.IsStartObject(reader));
        return (IEnumerable<Entity>)serializer.ReadObject(reader);
    }

    public override async Task<Entity> Submit(string operation, Entity entity)
    {
        var serializer = new DataContractSerializer(entity.GetType());
        var body = new MemoryStream();
        serializer.WriteObject(body, entity);
        HttpResponseMessage answer = await this.http.PostAsync(operation, new ByteArrayContent(body.ToArray()));
        return (Entity)serializer.ReadObject(await answer.EnsureSuccessStatusCode().Content.ReadAsStreamAsync());
    }
}

public abstract class DomainContext
{
    private readonly DomainClient client;
    private Task last = Task.CompletedTask;

    protected DomainContext(DomainClient domainClient)
    {
        this.client = domainClient;
        this.Entities = this.CreateEntityContainer();
    }

    public EntityContainer Entities { get; private set; }

    protected abstract EntityContainer CreateEntityContainer();

    /// <summary>
    /// Here mergeOption and userState are ignored, and Merge always keeps current values; in RIA
    /// Services the merge option decides whether loaded values replace the current ones.
    /// </summary>
    protected void Load(string queryName, IDictionary<string, object> parameters, IQueryable query, MergeOption mergeOption, object userState)
    {
        this.Send(async () =>
        {
            IEnumerable<Entity> results = await this.client.Query(queryName, this.Entities.Lists.Select(l => l.EntityType));
            if (query != null)
            {
                // The query was composed on an empty root; it runs over the results instead.
                IQueryable source = ((IEnumerable)results).AsQueryable();
                // The composed query runs in memory over everything the service returned. RIA
                // Services instead sends the query with the request and runs it on the server.
                results = source.Provider.CreateQuery(new Reroot { Source = source }.Visit(query.Expression)).Cast<Entity>().ToList();
            }
            return () => this.Entities.Lists.ForEach(l => l.Merge(results));
        });
    }

    /// <summary>
    /// Each pending entity goes out as its own request, queued through Send in list order. RIA
    /// Services sends all pending changes together as one change set.
    /// </summary>
    public void SubmitChanges()
    {
        foreach (Entity entity in this.Entities.Lists.SelectMany(l => l.Entities.Concat(l.Deleted)).Where(e => e.Pending != null).ToList())
        {
            // Sent once, even if submitted again while out.
            string operation = entity.Pending + entity.GetType().Name;
            entity.Pending = null;
            this.Send(async () =>
            {
                Entity stored = await this.client.Submit(operation, entity);
                return () =>
                {
                    // A new key, for one, comes back into the entity.
                    foreach (var property in entity.GetType().GetProperties().Where(p => p.IsDefined(typeof(DataMemberAttribute), false)))
                    {
                        property.SetValue(entity, property.GetValue(stored));
                    }
                    entity.Pending = null;
                };
            });
        }
    }

    // One operation at a time, in order; its result or failure is applied on the calling (UI) thread.
    private void Send(Func<Task<Action>> operation)
    {
        SynchronizationContext caller = SynchronizationContext.Current ?? new SynchronizationContext();
        this.last = this.last.ContinueWith(async previous =>
        {
            Action apply;
            try
            {
                apply = await operation();
            }
            catch (Exception exception)
            {
                apply = () => throw exception;
            }
            caller.Post(state => apply(), null);
        }, TaskScheduler.Default).Unwrap();
    }

    private sealed class Reroot : ExpressionVisitor
    {
        public IQueryable Source;

        protected override Expression VisitConstant(ConstantExpression node) => node.Value is IQueryable ? Expression.Constant(this.Source) : node;
    }
}
