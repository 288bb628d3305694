// Stand-in for the RIA Services client: entities with validation and change tracking, the entity lists
// of a domain context, loading queries and submitting change sets over HTTP to the site's DataService.axd
// handler, the DomainDataSource control and the application-wide RIA context.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Ria.Data;

namespace System.Windows.Ria
{
    public class RiaContextBase
    {
        /// <summary>The context created in App.xaml's ApplicationLifetimeObjects registers itself.</summary>
        public RiaContextBase()
        {
            Current = this;
        }

        public static RiaContextBase Current { get; private set; }
    }
}

namespace System.Windows.Ria.Data
{
    enum EntityState
    {
        Detached,
        Unmodified,
        New,
        Modified,
        Deleted
    }

    [DataContract]
    public abstract class Entity
    {
        internal EntityState State;
        internal Entity Original;

        public abstract object GetIdentity();

        /// <summary>Throws a ValidationException when the value breaks the property's DataAnnotations.</summary>
        protected void ValidateProperty(string propertyName, object value) =>
            Validator.ValidateProperty(value, new ValidationContext(this, null, null) { MemberName = propertyName });

        protected void RaiseDataMemberChanging(string propertyName)
        {
            if (State == EntityState.Unmodified)
            {
                Original = (Entity)MemberwiseClone();
            }
        }

        /// <summary>
        /// No PropertyChanged event is raised here, unlike RIA Services' Entity, which notifies
        /// bindings of each change.
        /// </summary>
        protected void RaiseDataMemberChanged(string propertyName)
        {
            if (State == EntityState.Unmodified)
            {
                State = EntityState.Modified;
            }
        }
    }

    [Flags]
    public enum EntityListOperations
    {
        None = 0,
        Add = 1,
        Edit = 2,
        Remove = 4,
        All = Add | Edit | Remove
    }

    public abstract class EntityList
    {
        internal readonly List<Entity> Items = new List<Entity>();
        internal readonly List<Entity> Removed = new List<Entity>();
        internal EntityListOperations Operations;

        internal void Allow(EntityListOperations operation)
        {
            if ((Operations & operation) == 0)
            {
                throw new InvalidOperationException(operation + " is not allowed on this entity list.");
            }
        }

        internal abstract Type EntityType { get; }
    }

    public sealed class EntityList<T> : EntityList, IEnumerable<T> where T : Entity
    {
        internal override Type EntityType => typeof(T);

        public void Add(T entity)
        {
            Allow(EntityListOperations.Add);
            entity.State = EntityState.New;
            Items.Add(entity);
        }

        public void Remove(T entity)
        {
            Allow(EntityListOperations.Remove);
            Items.Remove(entity);
            if (entity.State != EntityState.New)
            {
                entity.State = EntityState.Deleted;
                Removed.Add(entity);
            }
        }

        public IEnumerator<T> GetEnumerator() => Items.Cast<T>().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class EntityContainer
    {
        internal readonly Dictionary<Type, EntityList> Lists = new Dictionary<Type, EntityList>();

        protected void CreateEntityList<T>(EntityListOperations operations) where T : Entity =>
            Lists[typeof(T)] = new EntityList<T> { Operations = operations };

        public EntityList<T> GetEntityList<T>() where T : Entity => (EntityList<T>)Lists[typeof(T)];
    }

    public abstract class EntityQuery
    {
        internal string QueryName;

        internal abstract Type EntityType { get; }
    }

    public sealed class EntityQuery<T> : EntityQuery where T : Entity
    {
        internal override Type EntityType => typeof(T);
    }

    public enum ChangeOperation
    {
        Insert,
        Update,
        Delete
    }

    /// <summary>One entry of a submitted change set; the site's handler reads the same contract.</summary>
    [DataContract(Name = "ChangeSetEntry", Namespace = "DataService")]
    class ChangeSetEntry
    {
        [DataMember] public ChangeOperation Operation;
        [DataMember] public object Entity;
        [DataMember] public object Original;
    }

    public class SubmitOperation
    {
        internal SubmitOperation(Exception error, object userState)
        {
            Error = error;
            UserState = userState;
        }

        public Exception Error { get; }
        public object UserState { get; }
    }

    public abstract class DomainClient
    {
        internal abstract IEnumerable<Entity> Query(EntityQuery query);

        internal abstract void Submit(List<ChangeSetEntry> changeSet, IEnumerable<Type> entityTypes);
    }

    public sealed class HttpDomainClient : DomainClient
    {
        readonly Uri serviceUri;

        public HttpDomainClient(Uri serviceUri)
        {
            this.serviceUri = serviceUri;
        }

        /// <summary>A relative service address is taken against the site, whose ClientBin holds the XAP.</summary>
        Uri Address(string operation) =>
            new Uri(serviceUri.IsAbsoluteUri ? serviceUri : new Uri(new Uri(Application.Current.Host.Source, "../"), serviceUri), operation);

        internal override IEnumerable<Entity> Query(EntityQuery query) =>
            (Entity[])new DataContractSerializer(query.EntityType.MakeArrayType())
                .ReadObject(new MemoryStream(Send(c => c.DownloadData(Address(query.QueryName)))));

        internal override void Submit(List<ChangeSetEntry> changeSet, IEnumerable<Type> entityTypes)
        {
            var body = new MemoryStream();
            new DataContractSerializer(changeSet.GetType(), entityTypes).WriteObject(body, changeSet);
            Send(c => c.UploadData(Address("SubmitChanges"), body.ToArray()));
        }

        /// <summary>An error status from the site becomes an exception carrying the site's message.</summary>
        static byte[] Send(Func<WebClient, byte[]> request)
        {
            try
            {
                return request(new WebClient());
            }
            catch (WebException e) when (e.Response != null)
            {
                throw new DomainException(new StreamReader(e.Response.GetResponseStream()).ReadToEnd());
            }
        }
    }

    class DomainException : Exception
    {
        public DomainException(string message) : base(message)
        {
        }
    }

    public abstract class DomainContext
    {
        readonly DomainClient domainClient;

        protected DomainContext(DomainClient domainClient)
        {
            this.domainClient = domainClient;
            Entities = CreateEntityContainer();
        }

        public EntityContainer Entities { get; }

        protected abstract EntityContainer CreateEntityContainer();

        /// <summary>
        /// The parameters and both flags are ignored, so an operation that takes parameters is
        /// called without them, unlike RIA Services, which passes them to the service.
        /// </summary>
        protected EntityQuery<T> CreateQuery<T>(string queryName, IDictionary<string, object> parameters, bool hasSideEffects, bool isComposable)
            where T : Entity => new EntityQuery<T> { QueryName = queryName };

        /// <summary>Runs the query; an entity already in its list is kept as it is. The callback runs later on the dispatcher.</summary>
        internal void Load(EntityQuery query, Action<IEnumerable<Entity>> loaded)
        {
            var list = Entities.Lists[query.EntityType];
            // The HTTP request runs synchronously on the calling thread and only the callback is
            // queued, unlike RIA Services, whose Load returns a LoadOperation at once and fetches
            // in the background.
            var entities = domainClient.Query(query).Select(entity =>
            {
                var known = list.Items.FirstOrDefault(x => x.GetIdentity().Equals(entity.GetIdentity()));
                if (known == null)
                {
                    entity.State = EntityState.Unmodified;
                    list.Items.Add(known = entity);
                }
                return known;
            }).ToList();
            Deployment.Current.Dispatcher.BeginInvoke(() => loaded(entities));
        }

        /// <summary>
        /// Sends the new, modified (with their original values) and removed entities; when the site accepts
        /// them they become unmodified. The callback runs later on the dispatcher in either case.
        /// </summary>
        public void SubmitChanges(Action<SubmitOperation> callback, object userState)
        {
            var lists = Entities.Lists.Values;
            var changed = lists.SelectMany(l => l.Items.Concat(l.Removed)).Where(e => e.State != EntityState.Unmodified).ToList();
            Exception error = null;
            try
            {
                // The change set is sent synchronously and is not validated first, unlike RIA
                // Services, which validates the entities and returns a SubmitOperation at once.
                domainClient.Submit(changed.Select(e => new ChangeSetEntry
                {
                    Operation = e.State == EntityState.New ? ChangeOperation.Insert : e.State == EntityState.Modified ? ChangeOperation.Update : ChangeOperation.Delete,
                    Entity = e,
                    Original = e.Original
                }).ToList(), lists.Select(l => l.EntityType));
                foreach (var list in lists)
                {
                    list.Removed.Clear();
                }
                foreach (var entity in changed)
                {
                    entity.State = EntityState.Unmodified;
                    entity.Original = null;
                }
            }
            catch (DomainException e)
            {
                // Only DomainException is caught, so any other failure propagates out of
                // SubmitChanges, and the callback is never queued for it.
                error = e;
            }
            Deployment.Current.Dispatcher.BeginInvoke(() => callback(new SubmitOperation(error, userState)));
        }
    }
}

namespace System.Windows.Controls
{
    public class LoadedDataEventArgs : EventArgs
    {
        internal LoadedDataEventArgs(IEnumerable<Entity> entities)
        {
            Entities = entities;
        }

        public IEnumerable<Entity> Entities { get; }
    }

    /// <summary>Loads the query named by QueryName from its DomainContext, by itself once shown when AutoLoad is set.</summary>
    public class DomainDataSource : FrameworkElement
    {
        public string QueryName { get; set; }
        public bool AutoLoad { get; set; }
        public DomainContext DomainContext { get; set; }

        public event EventHandler<LoadedDataEventArgs> LoadedData;

        protected override void OnLoaded()
        {
            if (AutoLoad)
            {
                Load();
            }
        }

        public void Load()
        {
            var query = (EntityQuery)DomainContext.GetType().GetMethod(QueryName).Invoke(DomainContext, null);
            DomainContext.Load(query, entities => LoadedData?.Invoke(this, new LoadedDataEventArgs(entities)));
        }
    }
}
