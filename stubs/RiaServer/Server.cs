// Stand-in for the RIA Services server: domain services marked for client access, their change sets,
// the Entity Framework domain service, and the DataService.axd handler that serves a service's queries
// and runs the change sets that the client submits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Metadata.Edm;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Web;
using System.Web.Compilation;
using System.Web.DomainServices;

namespace System.Web.Ria
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class EnableClientAccessAttribute : Attribute
    {
    }

    /// <summary>
    /// Serves DataService.axd/Namespace-Service/Query (GET: the query's entities) and
    /// DataService.axd/Namespace-Service/SubmitChanges (POST: a change set). A failure answers 500 with its message.
    /// </summary>
    public sealed class DataServiceHandler : IHttpHandler
    {
        public bool IsReusable => true;

        public void ProcessRequest(HttpContext context)
        {
            var path = context.Request.PathInfo.Trim('/').Split('/');
            var type = BuildManager.GetReferencedAssemblies().Cast<Assembly>()
                .Select(a => a.GetType(path[0].Replace('-', '.')))
                .FirstOrDefault(t => t != null && t.IsDefined(typeof(EnableClientAccessAttribute), false));
            var query = type?.GetMethods().FirstOrDefault(m => m.Name == path.ElementAtOrDefault(1) && ElementType(m) != null);
            if (type == null || query == null && path.ElementAtOrDefault(1) != "SubmitChanges")
            {
                context.Response.StatusCode = 404;
                return;
            }
            using (var service = (DomainService)Activator.CreateInstance(type))
            {
                try
                {
                    var entityTypes = type.GetMethods().Select(ElementType).Where(t => t != null);
                    if (query == null)
                    {
                        var entries = (List<ChangeSetEntry>)new DataContractSerializer(typeof(List<ChangeSetEntry>), entityTypes)
                            .ReadObject(context.Request.InputStream);
                        service.Submit(new ChangeSet(entries));
                        return;
                    }
                    var items = ((IEnumerable)query.Invoke(service, null)).Cast<object>().ToArray();
                    var result = Array.CreateInstance(ElementType(query), items.Length);
                    Array.Copy(items, result, items.Length);
                    context.Response.ContentType = "text/xml";
                    new DataContractSerializer(result.GetType()).WriteObject(context.Response.OutputStream, result);
                }
                catch (Exception e)
                {
                    context.Response.StatusCode = 500;
                    context.Response.Write(e.GetBaseException().Message);
                }
            }
        }

        /// <summary>The entity type of a query operation, which returns IQueryable of it; else null.</summary>
        static Type ElementType(MethodInfo method) =>
            method.ReturnType.IsGenericType && method.ReturnType.GetGenericTypeDefinition() == typeof(IQueryable<>)
                ? method.ReturnType.GetGenericArguments()[0]
                : null;
    }
}

namespace System.Web.DomainServices
{
    public enum ChangeOperation
    {
        Insert,
        Update,
        Delete
    }

    /// <summary>One entry of a submitted change set; the client writes the same contract.</summary>
    [DataContract(Name = "ChangeSetEntry", Namespace = "DataService")]
    public class ChangeSetEntry
    {
        [DataMember] public ChangeOperation Operation;
        [DataMember] public object Entity;
        [DataMember] public object Original;
    }

    public sealed class ChangeSet
    {
        public ChangeSet(IEnumerable<ChangeSetEntry> entries)
        {
            Entries = entries.ToList();
        }

        public IList<ChangeSetEntry> Entries { get; }

        public T GetOriginal<T>(T clientEntity) => (T)Entries.First(e => ReferenceEquals(e.Entity, clientEntity)).Original;
    }

    public abstract class DomainService : IDisposable
    {
        public ChangeSet ChangeSet { get; private set; }

        /// <summary>Calls InsertX, UpdateX or DeleteX for each entry's entity of type X, then persists them together.</summary>
        public virtual void Submit(ChangeSet changeSet)
        {
            ChangeSet = changeSet;
            foreach (var entry in changeSet.Entries)
            {
                GetType().GetMethod(entry.Operation + entry.Entity.GetType().Name).Invoke(this, new[] { entry.Entity });
            }
            PersistChangeSet();
        }

        protected virtual void PersistChangeSet()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}

namespace System.Web.DomainServices.LinqToEntities
{
    public abstract class LinqToEntitiesDomainService<TContext> : DomainService where TContext : ObjectContext, new()
    {
        TContext context;

        protected TContext Context => context ?? (context = new TContext());

        /// <summary>Entities that the client sent for an update or a delete get the key of their row first.</summary>
        public override void Submit(ChangeSet changeSet)
        {
            foreach (var entry in changeSet.Entries.Where(e => e.Operation != ChangeOperation.Insert))
            {
                var entity = (EntityObject)entry.Entity;
                entity.EntityKey = Context.CreateEntityKey(Context.EntitySetName(entity), entity);
            }
            base.Submit(changeSet);
        }

        protected override void PersistChangeSet() => Context.SaveChanges();

        public override void Dispose() => context?.Dispose();
    }

    public static class ObjectContextExtensions
    {
        /// <summary>Attaches the original values, then applies the current ones, so that only changed columns are written.</summary>
        public static void AttachAsModified(this ObjectContext context, object current, object original)
        {
            var entitySet = context.EntitySetName(current);
            context.AttachTo(entitySet, original);
            context.ApplyPropertyChanges(entitySet, current);
        }

        internal static string EntitySetName(this ObjectContext context, object entity) =>
            context.MetadataWorkspace.GetEntityContainer(context.DefaultContainerName, DataSpace.CSpace).BaseEntitySets
                .First(s => s.ElementType.Name == entity.GetType().Name).Name;
    }
}
