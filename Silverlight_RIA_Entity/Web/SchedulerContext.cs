namespace Silverlight_RIA_Entity.Web
{
    using System;
    using System.Linq;
    using System.Windows.Ria;
    using System.Windows.Ria.Data;


    /// <summary>
    /// The 'SchedulerContext' domain service.
    /// </summary>
    public sealed partial class SchedulerContext : DomainContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulerContext"/> class.
        /// </summary>
        public SchedulerContext() : 
                this(new System.Windows.Ria.Data.HttpDomainClient(new System.Uri("DataService.axd/Silverlight_RIA_Entity-Web-SchedulerService/", System.UriKind.Relative)))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulerContext"/> class.
        /// </summary>
        /// <param name="serviceUri">The service URI.</param>
        public SchedulerContext(Uri serviceUri) : 
                this(new System.Windows.Ria.Data.HttpDomainClient(serviceUri))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulerContext"/> class.
        /// </summary>
        /// <param name="domainClient">The domain client.</param>
        public SchedulerContext(System.Windows.Ria.Data.DomainClient domainClient) : 
                base(domainClient)
        {
        }

        /// <summary>
        /// Gets the set of <see cref="SqlAppointments"/> entities.
        /// </summary>
        public EntityList<SqlAppointments> SqlAppointments
        {
            // Returns the single list held by the entity container, so every read gives the same
            // tracked collection that SubmitChanges sends back.
            get
            {
                return this.Entities.GetEntityList<SqlAppointments>();
            }
        }

        /// <summary>
        /// Gets the <see cref="EntityQuery{T}"/> that can be used to invoke the GetSqlAppointments query.
        /// </summary>
        /// <returns>A new <see cref="EntityQuery{T}"/> instance.</returns>
        public EntityQuery<SqlAppointments> GetSqlAppointmentsQuery()
        {
            // The name must match the server query operation. The third and fourth arguments are
            // passed as false and true respectively.
            return this.CreateQuery<SqlAppointments>("GetSqlAppointments", null, false, true);
        }
        
        /// <summary>
        /// Creates the entity container.
        /// </summary>
        /// <returns>The entity container.</returns>
        protected override EntityContainer CreateEntityContainer()
        {
            // Called by the DomainContext base to create the store; it must register a list for
            // every entity type this context loads or submits.
            return new SchedulerContextEntityContainer();
        }

        /// <summary>
        /// Implements the entity container.
        /// </summary>
        internal sealed class SchedulerContextEntityContainer : EntityContainer
        {       
            /// <summary>
            /// Initializes a new instance of the <see cref="SchedulerContextEntityContainer"/> class.
            /// </summary>
            public SchedulerContextEntityContainer()
            {
                // EntityListOperations.All permits add, edit and remove; a narrower value makes
                // Add or Remove on SqlAppointments throw.
                this.CreateEntityList<SqlAppointments>(EntityListOperations.All);
            }
        }
    }
}
