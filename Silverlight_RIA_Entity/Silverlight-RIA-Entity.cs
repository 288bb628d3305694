using System;
using System.Windows;
using Telerik.Windows.Controls.Scheduler.ICalendar;
using System.Windows.Controls;
using Silverlight_RIA_Entity.Web;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using System.Windows.Browser;
using Telerik.Windows.Controls.Scheduler;
using System.Windows.Ria;
using System.Windows.Ria.Data;
using System.Text;
using System.Globalization;

namespace Silverlight_RIA_Entity
{
    public partial class App : Application
    {
        #region Constructor

        public App()
        {
            // Handlers are attached before InitializeComponent so that an exception thrown while
            // loading the XAML is still routed to Application_UnhandledException.
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            InitializeComponent();
        }

        #endregion

        #region ApplicationEvents

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // MainPage is created here rather than in the constructor because RootVisual can only
            // be set once, and only during startup.
            this.RootVisual = new MainPage();
        }

        private void Application_Exit(object sender, EventArgs e)
        {

        }
        #endregion

        #region ErrorHandling

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // If the app is running outside of the debugger then report the exception using
            // the browser's exception mechanism. On IE this will display it a yellow alert 
            // icon in the status bar and Firefox will display a script error.
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                // NOTE: This will allow the application to continue running after an exception has been thrown
                // but not handled. 
                // For production applications this error handling should be replaced with something that will 
                // report the error to the website and stop the application.
                e.Handled = true;
                // The report is deferred to the dispatcher so it runs after this handler returns,
                // once the exception has been marked handled.
                Deployment.Current.Dispatcher.BeginInvoke(delegate { ReportErrorToDOM(e); });
            }
        }

        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                // Message and stack trace are joined with no separator, so the stack trace begins
                // directly after the last character of the message.
                string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Double quotes become single quotes and CRLF becomes a literal \n so the text can
                // sit inside the double-quoted JavaScript string built below without ending it
                // early.
                errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", @"\n");

                // Eval throws inside the browser script engine; any failure here, such as a page
                // where script access is not allowed, is swallowed by the empty catch.
                System.Windows.Browser.HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}

#region Helper class

namespace Silverlight_RIA_Entity
{
    /// <summary>
    /// Converts recurrence exceptions to and from one flat string: records are separated by '|' and
    /// fields within a record by '`'. Dates are written in the invariant culture, and '%', '`' and '|'
    /// in a text field as %25, %60 and %7C.
    /// </summary>
    public class RecurrenceExceptionHelper
    {

        /// <summary>
        /// Expects the layout written by MakeExceptionsString. A null argument throws at Split; an
        /// empty string returns an empty list.
        /// </summary>
        public List<ExceptionOccurrence> RecreateExceptions(string exceptionString)
        {
            List<ExceptionOccurrence> exceptions = new List<ExceptionOccurrence>();

            // break up the string into the individual exceptions
            string[] allExceptions = exceptionString.Split('|');

            // get the appointment from each appointment exception string
            foreach (string exStr in allExceptions)
            {
                // if the exception string is empty, skip
                if (string.IsNullOrEmpty(exStr))
                {
                    // The trailing '|' written after every record leaves an empty last element,
                    // which is skipped here.
                    continue;
                }

                // split the exception string into its separate pieces (date and optional appt)
                string[] exPieces = exStr.Split('`');

                // One field means a deleted occurrence holding only its date. Any other count is
                // read as a replaced occurrence and must have at least nine fields, or the
                // indexing below throws IndexOutOfRangeException.
                if (exPieces.Length == 1)
                {
                    // if there's only 1 exception piece, it's a deleted occurrance
                    // convert the single piece into a Date/Time struct for exception
                    DateTime exceptionDate = Convert.ToDateTime(exPieces[0], CultureInfo.InvariantCulture);

                    // add a new ExceptionOccurrence to the collection
                    exceptions.Add(new ExceptionOccurrence() { ExceptionDate = exceptionDate });
                }
                else
                {
                    // convert the first piece into a Date/Time struct
                    DateTime exceptionDate = Convert.ToDateTime(exPieces[0], CultureInfo.InvariantCulture);

                    // if there are two pieces, it's a replaced occurrance; create a new appt with exception pieces
                    Appointment anAppointment = new Appointment();
                    anAppointment.Start = Convert.ToDateTime(exPieces[1], CultureInfo.InvariantCulture);
                    anAppointment.End = Convert.ToDateTime(exPieces[2], CultureInfo.InvariantCulture);
                    anAppointment.Subject = Unescape(exPieces[3]);
                    anAppointment.Body = Unescape(exPieces[4]);
                    anAppointment.IsAllDayEvent = Convert.ToBoolean(exPieces[5]);
                    anAppointment.Location = Unescape(exPieces[6]);
                    anAppointment.Url = Unescape(exPieces[7]);
                    // The tenth field written by MakeExceptionsString, the appointment type, is
                    // never read.
                    anAppointment.UniqueId = exPieces[8];

                    // add a new ExceptionOccurrence to the collection with the replacement appt
                    exceptions.Add(new ExceptionOccurrence() {ExceptionDate = exceptionDate, Appointment = anAppointment});
                }
            }

            // return the complete collection
            return exceptions;
        }

        /// <summary>
        /// Produces the string read by RecreateExceptions. An empty list gives an empty string, and
        /// a null list throws.
        /// </summary>
        public string MakeExceptionsString(List<ExceptionOccurrence> exceptions)
        {
            StringBuilder exceptionsString = new StringBuilder();

            foreach (ExceptionOccurrence ex in exceptions)
            {
                // An occurrence with no Appointment, or one that is not an Appointment, is stored
                // as a deletion: its date alone.
                Appointment exAppt = ex.Appointment as Appointment;

                if (exAppt == null)
                {
                    // Deleted occurrence: date followed by the record separator, for example
                    // "03/04/2009 09:00:00|".
                    exceptionsString.Append(ex.ExceptionDate.ToString(CultureInfo.InvariantCulture) + "|");
                    continue;
                }

                // Replaced occurrence: ten fields, each followed by '`', then '|'. The order must
                // match the indexes used in RecreateExceptions.
                exceptionsString.Append(ex.ExceptionDate.ToString(CultureInfo.InvariantCulture) + "`");
                exceptionsString.Append(exAppt.Start.ToString(CultureInfo.InvariantCulture) + "`");
                exceptionsString.Append(exAppt.End.ToString(CultureInfo.InvariantCulture) + "`");
                exceptionsString.Append(Escape(exAppt.Subject) + "`");
                exceptionsString.Append(Escape(exAppt.Body) + "`");
                exceptionsString.Append(exAppt.IsAllDayEvent.ToString() + "`");
                exceptionsString.Append(Escape(exAppt.Location) + "`");
                exceptionsString.Append(Escape(exAppt.Url) + "`");
                exceptionsString.Append(exAppt.UniqueId + "`");
                // The type is written as a number; AppointmentType.Exception gives "1".
                exceptionsString.Append(((int)AppointmentType.Exception).ToString() + "`");
                exceptionsString.Append("|");
            }

            // Nothing checks the result against the 4000-character limit on
            // SqlAppointments.ExceptionAppointments, so a long list fails validation when it is
            // assigned.
            return exceptionsString.ToString();

        }

        private static string Escape(string field)
        {
            return field == null ? null : field.Replace("%", "%25").Replace("`", "%60").Replace("|", "%7C");
        }

        // Every '%' of an escaped field starts one of the three escapes, so they are undone in this order.
        private static string Unescape(string field)
        {
            return field.Replace("%7C", "|").Replace("%60", "`").Replace("%25", "%");
        }

    }
}
#endregion

#region Namespace definition

namespace Silverlight_RIA_Entity
{
    /// <summary>
    /// Represents the RIA Services context and provides additional
    /// client-side application logic.
    /// </summary>
    public sealed partial class RiaContext : RiaContextBase
    {

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RiaContext"/> class.
        /// </summary>
        public RiaContext()
        {
        }
        #endregion



        /// <summary>
        /// Gets the singleton <see cref="RiaContext"/> instance to use for invoking
        /// operations on RIA Services domain services.
        /// </summary>
        public new static RiaContext Current
        {
            get
            {
                // The cast assumes the instance registered as the base Current is this type;
                // otherwise it throws InvalidCastException.
                return (RiaContext)RiaContextBase.Current;
            }
        }
    }
}
#endregion
