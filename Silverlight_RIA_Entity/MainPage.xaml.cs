using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Silverlight_RIA_Entity.Web;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Scheduler;
using System.Windows.Browser;
using System.Windows.Ria.Data;
using Telerik.Windows.Controls.Scheduler.ICalendar;

namespace Silverlight_RIA_Entity
{
    /// <summary>
    /// The numbers are stored in SqlAppointments.Type and in the exception string, so existing
    /// values must not be renumbered.
    /// </summary>
    public enum AppointmentType
    {
        Regular = 0,
        Exception = 1
    }

    public partial class MainPage : UserControl
    {
        /// <summary>
        /// The scheduler binds to this collection, so appointments added to it after loading are
        /// also shown.
        /// </summary>
        private ObservableCollection<Appointment> myApps = new ObservableCollection<Appointment>();
        private RecurrenceExceptionHelper ExceptionHelper = new RecurrenceExceptionHelper();

        public MainPage()
        {
            InitializeComponent();
        }

        // Fired when the DomainDataSource has loaded its query (AutoLoad)
        private void DDS_LoadedData(object sender, LoadedDataEventArgs e)
        {
            SqlAppointments anApp;
            Appointment myApp;
            RecurrencePattern myPattern;
            List<ExceptionOccurrence> exceptions;

            // Populate a client side collection, anew on each load
            myApps.Clear();
            foreach (Entity en in e.Entities)
            {
                anApp = (SqlAppointments)en;
                myApp = new Appointment();
                // The server keeps times in UTC: values read from it are converted to local time, and
                // the save handlers convert the control's times back to UTC.
                myApp.Start = anApp.Start.ToLocalTime();
                myApp.End = anApp.End.ToLocalTime();
                myApp.Subject = anApp.Subject;
                myApp.Body = anApp.Body;
                myApp.IsAllDayEvent = anApp.IsAllDayEvent;
                myApp.Location = anApp.Location;
                myApp.Url = anApp.Url;
                // The Guid is kept as text on the control appointment; the save handlers rebuild
                // it with new Guid, which throws if the text is not a valid Guid.
                myApp.UniqueId = anApp.UniqueId.ToString(); // store the GUID as a string

                // A pattern that is null or cannot be parsed makes the appointment non-recurring,
                // and any stored exceptions are then ignored.
                if (RecurrencePatternHelper.TryParseRecurrencePattern(anApp.RecurrencePattern, out myPattern))
                {
                    myApp.RecurrenceRule = new RecurrenceRule(myPattern);

                    if (!string.IsNullOrEmpty(anApp.ExceptionAppointments))
                    {
                        // add the exceptions to the recurring appt
                        exceptions = ExceptionHelper.RecreateExceptions(anApp.ExceptionAppointments);
                        foreach (ExceptionOccurrence ex in exceptions)
                        {
                            // Each exception is attached to the rule by its date; deleted
                            // occurrences pass a null appointment.
                            myApp.RecurrenceRule.AddException(ex.ExceptionDate, ex.Appointment);
                        }
                    }
                }
                else
                {
                    myApp.RecurrenceRule = null;
                }

                myApps.Add(myApp);

            }

            // and set it to data source for scheduler control
            this.xRadScheduler.AppointmentsSource = this.myApps;
        }

        private void xRadScheduler_AppointmentAdded(object sender, AppointmentAddedEventArgs e)
        {
            // get the appointment from the control event
            Appointment anApp = e.Appointment as Appointment;

            // create an appointment(SQL entity) to be saved in the database
            SqlAppointments newApp = new SqlAppointments();
            newApp.Start = anApp.Start.ToUniversalTime();
            newApp.End = anApp.End.ToUniversalTime();
            newApp.Subject = anApp.Subject;
            newApp.Body = anApp.Body;
            newApp.IsAllDayEvent = anApp.IsAllDayEvent;
            newApp.Location = anApp.Location;
            newApp.Url = anApp.Url;
            // The entity key is taken from the id the control generated, so the client and the
            // server share one identity.
            newApp.UniqueId = new Guid(anApp.UniqueId);
            // Stored as Regular on the server side only; the control appointment has no such
            // field.
            newApp.Type = (int)AppointmentType.Regular; // don't save 'type' to client-side anApp object

            // get the pattern from an appointment before saving to the database
            if (anApp.RecurrenceRule != null)
            {
                newApp.RecurrencePattern = RecurrencePatternHelper.RecurrencePatternToString(anApp.RecurrenceRule.Pattern);
            }

            // save the appointment to the database
            SchedulerContext sc = this.DDS.DomainContext as SchedulerContext;
            sc.SqlAppointments.Add(newApp);

            // The callback runs whether or not the submit succeeded; a failed one alerts the site's error.
            sc.SubmitChanges(SaveOp =>
                {
                    RadWindow.Alert(SaveOp.Error == null ? "Added!" : SaveOp.Error.Message);
                }, null);
        }

        private void xRadScheduler_AppointmentDeleted(object sender, AppointmentDeletedEventArgs e)
        {
            // get the appointment from the control event
            Appointment anApp = e.Appointment as Appointment;

            SchedulerContext sc = this.DDS.DomainContext as SchedulerContext;

            // remove from the local collection
            sc.SqlAppointments.Remove(sc.SqlAppointments.Single(x => x.UniqueId == new Guid(anApp.UniqueId)));

            // delete the appointment in the database
            sc.SubmitChanges(DeleteOp =>
            {
                RadWindow.Alert(DeleteOp.Error == null ? "Removed!" : DeleteOp.Error.Message);
            }, anApp);
        }

        private void xRadScheduler_AppointmentEdited(object sender, AppointmentEditedEventArgs e)
        {
            // get the appointment from the control event
            Appointment editedAppt = e.Appointment as Appointment;

            SchedulerContext sc = this.DDS.DomainContext as SchedulerContext;

            // No ExceptionOccurrence means the whole appointment, or the master of a series, was
            // edited.
            if (e.ExceptionOccurrence == null)
            {
                // editing an appt, just a master - get the master from the control event
                SqlAppointments editedApp = sc.SqlAppointments.Single(x => x.UniqueId == new Guid(editedAppt.UniqueId));

                // initialize it with the values of the edited appointment
                editedApp.Start = editedAppt.Start.ToUniversalTime();
                editedApp.End = editedAppt.End.ToUniversalTime();
                editedApp.Subject = editedAppt.Subject;
                editedApp.Body = editedAppt.Body;
                editedApp.Location = editedAppt.Location;
                editedApp.IsAllDayEvent = editedAppt.IsAllDayEvent;
                editedApp.Url = editedAppt.Url;

                // A cleared rule clears the stored pattern; a present one is written below.
                editedApp.RecurrencePattern = null;
                if (editedAppt.RecurrenceRule != null)
                {
                    editedApp.RecurrencePattern = RecurrencePatternHelper.RecurrencePatternToString(editedAppt.RecurrenceRule.Pattern);
                }
            }
            else
            {
                // editing an exception or setting the appt to recurring
                Appointment masterAppt = e.ExceptionOccurrence.Master as Appointment;
                // The row that is saved is always the master, since single occurrences have no row
                // of their own.
                SqlAppointments masterApp = sc.SqlAppointments.Single(x => x.UniqueId == new Guid(masterAppt.UniqueId));

                // initialize master with the values of the edited appointment;
                // even though only the exceptions will be saved, this will set
                // the master to be recurring or not
                masterApp.Start = masterAppt.Start.ToUniversalTime();
                masterApp.End = masterAppt.End.ToUniversalTime();
                masterApp.Subject = masterAppt.Subject;
                masterApp.Body = masterAppt.Body;
                masterApp.Location = masterAppt.Location;
                masterApp.IsAllDayEvent = masterAppt.IsAllDayEvent;
                masterApp.Url = masterAppt.Url;

                if (masterAppt.RecurrenceRule != null)
                {
                    masterApp.RecurrencePattern = RecurrencePatternHelper.RecurrencePatternToString(masterAppt.RecurrenceRule.Pattern);
                }

                // determine whether we need to save the exception(s)
                // always save exceptions for a move, resize or change (replaced occurrance) and for
                // a delete (deleted occurrence)
                switch (e.ExceptionAction)
                {
                    case ExceptionAction.Move:
                    case ExceptionAction.Resize:
                    case ExceptionAction.Change:
                    case ExceptionAction.Delete:
                        // The whole current exception list is written again, not just the changed
                        // occurrence.
                        masterApp.ExceptionAppointments = ExceptionHelper.MakeExceptionsString(masterAppt.RecurrenceRule.Exceptions.ToList());
                        break;
                }
            }

            sc.SubmitChanges(UpdateOp =>
            {
                RadWindow.Alert(UpdateOp.Error == null ? "Updated!" : UpdateOp.Error.Message);
            }, null);
        }
    }
}
