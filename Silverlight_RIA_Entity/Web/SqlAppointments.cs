/*
 * Holds one appointment row as a client-side entity for the SchedulerContext entity list. MainPage
 * copies its fields to and from scheduler appointments: Start and End are kept in UTC,
 * RecurrencePattern holds the scheduler's pattern as a string, and ExceptionAppointments holds the
 * '|' and '`' delimited text built by RecurrenceExceptionHelper. Every setter follows the same
 * order. It compares first, then validates against the property's attributes, raises the changing
 * notification, writes the field and raises the changed notification. UniqueId is both the [Key]
 * and the value GetIdentity returns, and MainPage uses it to find the entity behind each scheduler
 * appointment.
 */
namespace Silverlight_RIA_Entity.Web
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows.Ria.Data;


    /// <summary>
    /// 'SqlAppointments' entity class.
    /// </summary>
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/Silverlight_RIA_Entity.Web")]
    public sealed partial class SqlAppointments : Entity
    {
        #region Extensibility Method Definitions
        /// <summary>
        /// This method is invoked from the constructor once initialization is complete and
        /// can be used for further object setup.
        /// </summary>
        partial void OnCreated();

        #endregion

        #region Member Fields
        private string _body;
        private string _developer;
        /// <summary>
        /// Stored in UTC. MainPage converts it with ToLocalTime on load and ToUniversalTime on add
        /// and edit.
        /// </summary>
        private DateTime _end;
        /// <summary>
        /// Whole exception list for a recurring master, rewritten by MainPage after each move,
        /// resize, change or delete of an occurrence. The StringLength(4000) limit applies to the
        /// combined text of all exceptions. A replaced occurrence writes three dates, five text
        /// fields, the all-day flag and the type, so a few long subjects or bodies use the room
        /// quickly.
        /// </summary>
        private string _exceptionAppointments;
        private bool _isAllDayEvent;
        private string _location;
        private string _productLine;
        /// <summary>
        /// Null or unparsable text loads as a non-recurring appointment, because MainPage sets
        /// RecurrenceRule to null when TryParseRecurrencePattern fails.
        /// </summary>
        private string _recurrencePattern;
        /// <summary>
        /// Same UTC convention as _end. A local 09:00 in a UTC+2 zone is stored as 07:00.
        /// </summary>
        private DateTime _start;
        private string _subject;
        private string _timeZoneString;
        /// <summary>
        /// MainPage writes AppointmentType.Regular (0) for rows it adds. The value 1 (Exception)
        /// appears only inside the ExceptionAppointments text, not in this field.
        /// </summary>
        private int _type;
        /// <summary>
        /// Primary key. MainPage looks entities up with Single on this value, so the list must hold
        /// exactly one entity per id, or Single throws InvalidOperationException.
        /// </summary>
        private Guid _uniqueId;
        private string _url;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlAppointments"/> class.
        /// </summary>
        public SqlAppointments()
        {
            // OnCreated is a partial method. If no other part of this class implements it, this
            // call does nothing.
            this.OnCreated();
        }

        /// <summary>
        /// Gets or sets the 'Body' value.
        /// </summary>
        [DataMember()]
        [StringLength(500)]
        public string Body
        {
            get
            {
                return this._body;
            }

            set
            {
                // The equality check comes first, so assigning the current value raises no
                // notifications. The field is written only after ValidateProperty returns, between
                // the changing and changed notifications.
                if ((this._body != value))
                {
                    this.ValidateProperty("Body", value);
                    this.RaiseDataMemberChanging("Body");
                    this._body = value;
                    this.RaiseDataMemberChanged("Body");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 'Developer' value.
        /// </summary>
        [DataMember()]
        [StringLength(50)]
        public string Developer
        {
            get
            {
                return this._developer;
            }

            set
            {
                if ((this._developer != value))
                {
                    this.ValidateProperty("Developer", value);
                    this.RaiseDataMemberChanging("Developer");
                    this._developer = value;
                    this.RaiseDataMemberChanged("Developer");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 'End' value.
        /// </summary>
        [DataMember()]
        public DateTime End
        {
            get
            {
                return this._end;
            }

            set
            {
                // DateTime equality compares ticks only and ignores Kind. A value with the same
                // ticks but a different Kind therefore counts as unchanged and is not stored.
                if ((this._end != value))
                {
                    this.ValidateProperty("End", value);
                    this.RaiseDataMemberChanging("End");
                    this._end = value;
                    this.RaiseDataMemberChanged("End");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 'ExceptionAppointments' value.
        /// </summary>
        [DataMember()]
        [StringLength(4000)]
        public string ExceptionAppointments
        {
            get
            {
                return this._exceptionAppointments;
            }

            set
            {
                // MainPage assigns the full rebuilt string each time. If the rebuilt text matches
                // the stored text character for character, no change is raised.
                if ((this._exceptionAppointments != value))
                {
                    this.ValidateProperty("ExceptionAppointments", value);
                    this.RaiseDataMemberChanging("ExceptionAppointments");
                    this._exceptionAppointments = value;
                    this.RaiseDataMemberChanged("ExceptionAppointments");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 'IsAllDayEvent' value.
        /// </summary>
        [DataMember()]
        public bool IsAllDayEvent
        {
            get
            {
                return this._isAllDayEvent;
            }

            set
            {
                if ((this._isAllDayEvent != value))
                {
                    this.ValidateProperty("IsAllDayEvent", value);
                    this.RaiseDataMemberChanging("IsAllDayEvent");
                    this._isAllDayEvent = value;
                    this.RaiseDataMemberChanged("IsAllDayEvent");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 'Location' value.
        /// </summary>
        [DataMember()]
        [StringLength(200)]
        public string Location
        {
            get
            {
                return this._location;
            }

            set
            {
                if ((this._location != value))
                {
                    this.ValidateProperty("Location", value);
                    this.RaiseDataMemberChanging("Location");
                    this._location = value;
                    this.RaiseDataMemberChanged("Location");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 'ProductLine' value.
        /// </summary>
        [DataMember()]
        [StringLength(50)]
        public string ProductLine
        {
            get
            {
                return this._productLine;
            }

            set
            {
                if ((this._productLine != value))
                {
                    this.ValidateProperty("ProductLine", value);
                    this.RaiseDataMemberChanging("ProductLine");
                    this._productLine = value;
                    this.RaiseDataMemberChanged("ProductLine");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 'RecurrencePattern' value.
        /// </summary>
        [DataMember()]
        [StringLength(100)]
        public string RecurrencePattern
        {
            get
            {
                return this._recurrencePattern;
            }

            set
            {
                // When MainPage edits a master that has a rule, it first assigns null and then the
                // pattern string. Both assignments raise notifications whenever the old value was
                // non-null, even if the final string equals the old one.
                if ((this._recurrencePattern != value))
                {
                    this.ValidateProperty("RecurrencePattern", value);
                    this.RaiseDataMemberChanging("RecurrencePattern");
                    this._recurrencePattern = value;
                    this.RaiseDataMemberChanged("RecurrencePattern");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 'Start' value.
        /// </summary>
        [DataMember()]
        public DateTime Start
        {
            get
            {
                return this._start;
            }

            set
            {
                if ((this._start != value))
                {
                    this.ValidateProperty("Start", value);
                    this.RaiseDataMemberChanging("Start");
                    this._start = value;
                    this.RaiseDataMemberChanged("Start");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 'Subject' value.
        /// </summary>
        [DataMember()]
        [StringLength(100)]
        public string Subject
        {
            get
            {
                return this._subject;
            }

            set
            {
                if ((this._subject != value))
                {
                    this.ValidateProperty("Subject", value);
                    this.RaiseDataMemberChanging("Subject");
                    this._subject = value;
                    this.RaiseDataMemberChanged("Subject");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 'TimeZoneString' value.
        /// </summary>
        [DataMember()]
        [StringLength(100)]
        public string TimeZoneString
        {
            get
            {
                return this._timeZoneString;
            }

            set
            {
                if ((this._timeZoneString != value))
                {
                    this.ValidateProperty("TimeZoneString", value);
                    this.RaiseDataMemberChanging("TimeZoneString");
                    this._timeZoneString = value;
                    this.RaiseDataMemberChanged("TimeZoneString");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 'Type' value.
        /// </summary>
        [DataMember()]
        public int Type
        {
            get
            {
                return this._type;
            }

            set
            {
                if ((this._type != value))
                {
                    this.ValidateProperty("Type", value);
                    this.RaiseDataMemberChanging("Type");
                    this._type = value;
                    this.RaiseDataMemberChanged("Type");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 'UniqueId' value.
        /// </summary>
        [Key()]
        [DataMember()]
        public Guid UniqueId
        {
            get
            {
                return this._uniqueId;
            }

            set
            {
                if ((this._uniqueId != value))
                {
                    // MainPage fills this from the scheduler appointment's string id through new
                    // Guid(...), which throws FormatException before reaching this setter if the
                    // string is not a GUID.
                    this.ValidateProperty("UniqueId", value);
                    this.RaiseDataMemberChanging("UniqueId");
                    this._uniqueId = value;
                    this.RaiseDataMemberChanged("UniqueId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 'Url' value.
        /// </summary>
        [DataMember()]
        [StringLength(200)]
        public string Url
        {
            get
            {
                return this._url;
            }

            set
            {
                if ((this._url != value))
                {
                    this.ValidateProperty("Url", value);
                    this.RaiseDataMemberChanging("Url");
                    this._url = value;
                    this.RaiseDataMemberChanged("Url");
                }
            }
        }

        /// <summary>
        /// Computes a value from the key properties.
        /// </summary>
        /// <returns>An object instance that uniquely identifies this instance.</returns>
        public override object GetIdentity()
        {
            // Returns the boxed key. Two instances with the same UniqueId therefore have equal
            // identities in the entity list.
            return this._uniqueId;
        }
    }
}
