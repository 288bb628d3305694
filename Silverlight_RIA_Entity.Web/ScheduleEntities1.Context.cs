using System.Data.EntityClient;
using System.Data.Objects;

namespace Silverlight_RIA_Entity.Web
{
    #region Contexts
    
    public class ScheduleEntities1 : ObjectContext
    {
        #region Constructors
    
        /// <summary>
        /// Initializes a new ScheduleEntities1 object using the connection string found in the 'ScheduleEntities1' section of the application configuration file.
        /// </summary>
        public ScheduleEntities1() : base("name=ScheduleEntities1", "ScheduleEntities1")
        {
        }
    
        /// <summary>
        /// Initialize a new ScheduleEntities1 object.
        /// </summary>
        public ScheduleEntities1(string connectionString) : base(connectionString, "ScheduleEntities1")
        {
        }
    
        /// <summary>
        /// Initialize a new ScheduleEntities1 object.
        /// </summary>
        public ScheduleEntities1(EntityConnection connection) : base(connection, "ScheduleEntities1")
        {
        }
        #endregion
    
        #region ObjectSet Properties
    
        /// <summary>
        /// Built once on first read and then reused, so every caller of this property shares the
        /// same query object.
        /// </summary>
        public ObjectQuery<SqlAppointments> SqlAppointments
        {
            get
            {
                if ((_SqlAppointments == null))
                {
                    // The bracketed name must match the entity set name in the model; a mismatch
                    // fails only when the query runs.
                    _SqlAppointments = base.CreateQuery<SqlAppointments>("[SqlAppointments]");
                }
                return _SqlAppointments;
            }
        }
        private ObjectQuery<SqlAppointments> _SqlAppointments;

        #endregion
        #region AddTo Methods
    
        /// <summary>
        /// Adds a new object to the SqlAppointments EntitySet.
        /// </summary>
        public void AddToSqlAppointments(SqlAppointments sqlAppointments)
        {
            // Only queues the appointment as added; nothing reaches the database until the context
            // saves its changes.
            base.AddObject("SqlAppointments", sqlAppointments);
        }

        #endregion
    }

    #endregion
}
