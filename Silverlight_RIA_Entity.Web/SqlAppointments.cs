/*
 * Defines the SqlAppointments entity that the Entity Framework maps to the SqlAppointments type of
 * the ScheduleModel, along with a factory and a metadata class. Every mapped property uses the
 * same setter pattern: report the coming change, validate the value, store it in a private field,
 * then report the finished change. This lets the base EntityObject track edits for the context.
 * The DataMember attributes let the same object be serialized to clients, and
 * MetadataTypeAttribute links the nested metadata class to the entity.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace Silverlight_RIA_Entity.Web
{
    #region Entities
    
    /// <summary>
    /// MetadataTypeAttribute points annotation lookups at the nested SqlAppointmentsMetadata class,
    /// whose members match these properties by name. IsReference=true makes the data contract
    /// serializer keep object identity, so one instance referenced twice is written once. The
    /// EdmEntityType names tie the class to the SqlAppointments type in the ScheduleModel
    /// conceptual model.
    /// </summary>
    [MetadataTypeAttribute(typeof(SqlAppointments.SqlAppointmentsMetadata))]
    [DataContractAttribute(IsReference=true)]
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="ScheduleModel", Name="SqlAppointments")]
    public class SqlAppointments : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new SqlAppointments object.
        /// </summary>
        /// <param name="uniqueId">Initial value of UniqueId.</param>
        /// <param name="start">Initial value of Start.</param>
        /// <param name="end">Initial value of End.</param>
        /// <param name="isAllDayEvent">Initial value of IsAllDayEvent.</param>
        /// <param name="type">Initial value of Type.</param>
        public static SqlAppointments CreateSqlAppointments(global::System.Guid uniqueId, global::System.DateTime start, global::System.DateTime end, global::System.Boolean isAllDayEvent, global::System.Int32 type)
        {
            // Sets only the five non-nullable properties, and the string properties stay null,
            // which their setters allow. For example, CreateSqlAppointments(Guid.NewGuid(), start,
            // end, false, 0) yields an entity whose Subject, Body and Location are all null.
            SqlAppointments sqlAppointments = new SqlAppointments();
            sqlAppointments.UniqueId = uniqueId;
            sqlAppointments.Start = start;
            sqlAppointments.End = end;
            sqlAppointments.IsAllDayEvent = isAllDayEvent;
            sqlAppointments.Type = type;
            return sqlAppointments;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// UniqueId is the entity key that the context uses to identify, attach and delete
        /// appointments, so it must be unique among the entities a context tracks.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid UniqueId
        {
            get
            {
                return _UniqueId;
            }
            set
            {
                // ReportPropertyChanging must come before the field is written so the change
                // tracker can capture the old value. ReportPropertyChanged after the write marks
                // the property modified and raises PropertyChanged. Reordering or dropping either
                // call would lose the original value or the modified flag.
                this.ReportPropertyChanging("UniqueId");
                // For a Guid, SetValidValue returns the value unchanged, since a value type cannot
                // be null and there is nothing to reject.
                _UniqueId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("UniqueId");
            }
        }
        private global::System.Guid _UniqueId;
    
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String Subject
        {
            get
            {
                return _Subject;
            }
            set
            {
                this.ReportPropertyChanging("Subject");
                // The true argument declares the string nullable, so null is stored as is; with
                // false, a null value would throw instead.
                _Subject = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Subject");
            }
        }
        private global::System.String _Subject;
    
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String Body
        {
            get
            {
                return _Body;
            }
            set
            {
                this.ReportPropertyChanging("Body");
                _Body = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Body");
            }
        }
        private global::System.String _Body;
    
        /// <summary>
        /// IsNullable=false matches a non-null column in the model. Start and End are each stored
        /// exactly as passed, whatever their order relative to each other.
        /// </summary>
        [EdmScalarPropertyAttribute(IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime Start
        {
            get
            {
                return _Start;
            }
            set
            {
                this.ReportPropertyChanging("Start");
                _Start = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Start");
            }
        }
        private global::System.DateTime _Start;
    
        [EdmScalarPropertyAttribute(IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime End
        {
            get
            {
                return _End;
            }
            set
            {
                this.ReportPropertyChanging("End");
                _End = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("End");
            }
        }
        private global::System.DateTime _End;
    
        [EdmScalarPropertyAttribute(IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean IsAllDayEvent
        {
            get
            {
                return _IsAllDayEvent;
            }
            set
            {
                this.ReportPropertyChanging("IsAllDayEvent");
                _IsAllDayEvent = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("IsAllDayEvent");
            }
        }
        private global::System.Boolean _IsAllDayEvent;
    
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String Location
        {
            get
            {
                return _Location;
            }
            set
            {
                this.ReportPropertyChanging("Location");
                _Location = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Location");
            }
        }
        private global::System.String _Location;
    
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String Url
        {
            get
            {
                return _Url;
            }
            set
            {
                this.ReportPropertyChanging("Url");
                _Url = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Url");
            }
        }
        private global::System.String _Url;
    
        /// <summary>
        /// Any Int32 is accepted, and no range or set of allowed values is enforced here.
        /// </summary>
        [EdmScalarPropertyAttribute(IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Type
        {
            get
            {
                return _Type;
            }
            set
            {
                this.ReportPropertyChanging("Type");
                _Type = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Type");
            }
        }
        private global::System.Int32 _Type;
    
        /// <summary>
        /// Held as an opaque string: nothing in this class parses or checks its format, and the
        /// same holds for TimeZoneString and ExceptionAppointments.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String RecurrencePattern
        {
            get
            {
                return _RecurrencePattern;
            }
            set
            {
                this.ReportPropertyChanging("RecurrencePattern");
                _RecurrencePattern = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("RecurrencePattern");
            }
        }
        private global::System.String _RecurrencePattern;
    
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String TimeZoneString
        {
            get
            {
                return _TimeZoneString;
            }
            set
            {
                this.ReportPropertyChanging("TimeZoneString");
                _TimeZoneString = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TimeZoneString");
            }
        }
        private global::System.String _TimeZoneString;
    
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String Developer
        {
            get
            {
                return _Developer;
            }
            set
            {
                this.ReportPropertyChanging("Developer");
                _Developer = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Developer");
            }
        }
        private global::System.String _Developer;
    
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String ProductLine
        {
            get
            {
                return _ProductLine;
            }
            set
            {
                this.ReportPropertyChanging("ProductLine");
                _ProductLine = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ProductLine");
            }
        }
        private global::System.String _ProductLine;
    
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String ExceptionAppointments
        {
            get
            {
                return _ExceptionAppointments;
            }
            set
            {
                this.ReportPropertyChanging("ExceptionAppointments");
                _ExceptionAppointments = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ExceptionAppointments");
            }
        }
        private global::System.String _ExceptionAppointments;

        #endregion
    
    
        /// <summary>
        /// Buddy class for MetadataTypeAttribute. Its fields serve only as name and type matches
        /// for annotations on the entity's properties, and since none of them carries an attribute,
        /// no validation rules are added.
        /// </summary>
        internal sealed class SqlAppointmentsMetadata
        {
            public global::System.String Body ;
        
            public global::System.String Developer ;
        
            public global::System.DateTime End ;
        
            /// <summary>
            /// EntityState matches the state property inherited from EntityObject rather than a
            /// mapped column, so an annotation placed here would apply to that inherited property.
            /// </summary>
            public global::System.Data.EntityState EntityState ;
        
            public global::System.String ExceptionAppointments ;
        
            public global::System.Boolean IsAllDayEvent ;
        
            public global::System.String Location ;
        
            public global::System.String ProductLine ;
        
            public global::System.String RecurrencePattern ;
        
            public global::System.DateTime Start ;
        
            public global::System.String Subject ;
        
            public global::System.String TimeZoneString ;
        
            public global::System.Int32 Type ;
        
            public global::System.Guid UniqueId ;
        
            public global::System.String Url ;
        
            /// <summary>
            /// The private constructor keeps the class from being instantiated from outside, since
            /// it exists only to be inspected for metadata.
            /// </summary>
            private SqlAppointmentsMetadata()
            {
            }
        }
    }

    #endregion
    
}
