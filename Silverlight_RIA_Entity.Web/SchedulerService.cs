/*
 * Serves the SqlAppointments entities to clients through a domain service built on the
 * ScheduleEntities1 context. It has one method each to query, insert, update and delete. Each
 * write method only stages its change in the context, and none of them saves it.
 */
using System.Data;
using System.Linq;
using System.Web.Ria;
using System.Web.DomainServices;
using System.Web.DomainServices.LinqToEntities;
using Silverlight_RIA_Entity.Web;

namespace Silverlight_RIA_Entity.Web {
    // Implements application logic using the ScheduleEntities1 context.
    [System.Web.Ria.EnableClientAccess]
    public class SchedulerService : LinqToEntitiesDomainService<ScheduleEntities1>
    {

        public IQueryable<SqlAppointments> GetSqlAppointments()
        {
            return this.Context.SqlAppointments;
        }

        public void InsertSqlAppointments(SqlAppointments sqlAppointments)
        {
            this.Context.AddToSqlAppointments(sqlAppointments);
        }

        public void UpdateSqlAppointments(SqlAppointments currentSqlAppointments)
        {
            this.Context.AttachAsModified(currentSqlAppointments, this.ChangeSet.GetOriginal(currentSqlAppointments));
        }

        public void DeleteSqlAppointments(SqlAppointments sqlAppointments)
        {
            // DeleteObject works only on entities the context tracks, so an appointment arriving
            // detached from the client is attached first.
            if ((sqlAppointments.EntityState == EntityState.Detached))
            {
                this.Context.Attach(sqlAppointments);
            }

            this.Context.DeleteObject(sqlAppointments);
        }
    }
}
