// Stand-in for the scheduler control suite: appointments with recurrence rules and exceptions, the
// pattern text in iCalendar RRULE style, an alert, and a scheduler that shows its appointments as text
// lines and takes a user's add, edit, occurrence edit and delete as typed lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls.Scheduler;
using Telerik.Windows.Controls.Scheduler.ICalendar;

namespace Telerik.Windows.Controls.Scheduler
{
    public class Appointment
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool IsAllDayEvent { get; set; }
        public string Location { get; set; }
        public string Url { get; set; }
        public string UniqueId { get; set; } = Guid.NewGuid().ToString();
        public RecurrenceRule RecurrenceRule { get; set; }

        internal Appointment Copy(DateTime start, DateTime end, string subject) => new Appointment
        {
            Start = start, End = end, Subject = subject, Body = Body, IsAllDayEvent = IsAllDayEvent, Location = Location, Url = Url
        };

        public override string ToString() => $"{Start:yyyy-MM-dd HH:mm} - {End:yyyy-MM-dd HH:mm} {Subject}";
    }

    public class RecurrencePattern
    {
        public string Frequency { get; set; }
        public int Interval { get; set; } = 1;
        public int? MaxOccurrences { get; set; }
        public DateTime? RepeatUntil { get; set; }
        public string[] DaysOfWeek { get; set; }
    }

    public class RecurrenceRule
    {
        public RecurrenceRule(RecurrencePattern pattern)
        {
            Pattern = pattern;
        }

        public RecurrencePattern Pattern { get; }

        public List<ExceptionOccurrence> Exceptions { get; } = new List<ExceptionOccurrence>();

        /// <summary>A null appointment marks the occurrence at that date as deleted.</summary>
        public void AddException(DateTime exceptionDate, Appointment appointment)
        {
            Exceptions.Add(new ExceptionOccurrence { ExceptionDate = exceptionDate, Appointment = appointment });
        }
    }

    public class ExceptionOccurrence
    {
        public DateTime ExceptionDate { get; set; }
        public Appointment Appointment { get; set; }
        public Appointment Master { get; set; }
    }

    public enum ExceptionAction
    {
        None,
        Move,
        Resize,
        Change,
        Delete
    }
}

namespace Telerik.Windows.Controls.Scheduler.ICalendar
{
    public static class RecurrencePatternHelper
    {
        static readonly string[] Frequencies = { "DAILY", "WEEKLY", "MONTHLY", "YEARLY" };
        static readonly string[] Days = { "MO", "TU", "WE", "TH", "FR", "SA", "SU" };
        const string UntilFormat = "yyyyMMdd'T'HHmmss'Z'";

        /// <summary>Reads "FREQ=DAILY;INTERVAL=2;COUNT=5;UNTIL=20261231T000000Z;BYDAY=MO,WE"; FREQ is required.</summary>
        public static bool TryParseRecurrencePattern(string text, out RecurrencePattern pattern)
        {
            pattern = null;
            var parsed = new RecurrencePattern();
            foreach (var part in (text ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = part.Split('=');
                var value = pair.Length == 2 ? pair[1] : null;
                bool ok;
                switch (pair[0])
                {
                    case "FREQ":
                        parsed.Frequency = value;
                        ok = Frequencies.Contains(value);
                        break;
                    case "INTERVAL":
                        ok = int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out var interval) && interval > 0;
                        parsed.Interval = interval;
                        break;
                    case "COUNT":
                        ok = int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out var count) && count > 0;
                        parsed.MaxOccurrences = count;
                        break;
                    case "UNTIL":
                        ok = DateTime.TryParseExact(value, UntilFormat, CultureInfo.InvariantCulture,
                            DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var until);
                        parsed.RepeatUntil = until;
                        break;
                    case "BYDAY":
                        parsed.DaysOfWeek = (value ?? "").Split(',');
                        ok = parsed.DaysOfWeek.All(Days.Contains);
                        break;
                    default:
                        ok = false;
                        break;
                }
                if (!ok)
                {
                    return false;
                }
            }
            pattern = parsed.Frequency == null ? null : parsed;
            return pattern != null;
        }

        public static string RecurrencePatternToString(RecurrencePattern pattern)
        {
            var parts = new List<string> { "FREQ=" + pattern.Frequency };
            if (pattern.Interval > 1)
            {
                parts.Add("INTERVAL=" + pattern.Interval.ToString(CultureInfo.InvariantCulture));
            }
            if (pattern.MaxOccurrences != null)
            {
                parts.Add("COUNT=" + pattern.MaxOccurrences.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (pattern.RepeatUntil != null)
            {
                parts.Add("UNTIL=" + pattern.RepeatUntil.Value.ToUniversalTime().ToString(UntilFormat, CultureInfo.InvariantCulture));
            }
            if (pattern.DaysOfWeek != null)
            {
                parts.Add("BYDAY=" + string.Join(",", pattern.DaysOfWeek));
            }
            return string.Join(";", parts);
        }
    }
}

namespace Telerik.Windows.Controls
{
    public class AppointmentAddedEventArgs : EventArgs
    {
        public Appointment Appointment { get; set; }
    }

    public class AppointmentDeletedEventArgs : EventArgs
    {
        public Appointment Appointment { get; set; }
    }

    public class AppointmentEditedEventArgs : EventArgs
    {
        public Appointment Appointment { get; set; }
        public ExceptionOccurrence ExceptionOccurrence { get; set; }
        public ExceptionAction ExceptionAction { get; set; }
    }

    public static class RadWindow
    {
        /// <summary>
        /// Telerik's RadWindow.Alert opens a modal alert window, but this stub only writes the
        /// content to the console after "Alert: ".
        /// </summary>
        public static void Alert(object content) => Console.WriteLine("Alert: " + content);
    }

    /// <summary>
    /// Shows its appointments as numbered lines. A user's actions are typed as lines with '|' between
    /// the fields, times as yyyy-MM-dd HH:mm in local time:
    /// add|start|end|subject[|pattern], edit|n|start|end|subject[|pattern], delete|n,
    /// occurrence|n|occurrence start|Move, Resize or Change|start|end[|subject], occurrence|n|occurrence start|Delete.
    /// </summary>
    public class RadScheduler : FrameworkElement
    {
        IEnumerable appointmentsSource;

        public IEnumerable AppointmentsSource
        {
            get { return appointmentsSource; }
            // Setting the source here prints the list at once. The real control draws its view
            // rather than writing text.
            set
            {
                appointmentsSource = value;
                Show();
            }
        }

        public event EventHandler<AppointmentAddedEventArgs> AppointmentAdded;
        public event EventHandler<AppointmentDeletedEventArgs> AppointmentDeleted;
        public event EventHandler<AppointmentEditedEventArgs> AppointmentEdited;

        IList Appointments => (IList)appointmentsSource;

        public void Add(Appointment appointment)
        {
            Appointments.Add(appointment);
            AppointmentAdded?.Invoke(this, new AppointmentAddedEventArgs { Appointment = appointment });
        }

        /// <summary>Raised after the user changed the appointment's fields or its rule.</summary>
        public void Edit(Appointment appointment) =>
            AppointmentEdited?.Invoke(this, new AppointmentEditedEventArgs { Appointment = appointment });

        /// <summary>
        /// Makes the occurrence of the series at the given start an exception: deleted when the occurrence is
        /// null, else replaced by it. An earlier exception at that date is replaced.
        /// </summary>
        public void EditOccurrence(Appointment series, DateTime occurrenceStart, Appointment occurrence, ExceptionAction action)
        {
            var exceptions = series.RecurrenceRule.Exceptions;
            exceptions.RemoveAll(x => x.ExceptionDate == occurrenceStart);
            series.RecurrenceRule.AddException(occurrenceStart, occurrence);
            var exception = exceptions.Last();
            exception.Master = series;
            AppointmentEdited?.Invoke(this, new AppointmentEditedEventArgs
            {
                Appointment = occurrence ?? series.Copy(occurrenceStart, occurrenceStart + (series.End - series.Start), series.Subject),
                ExceptionOccurrence = exception,
                ExceptionAction = action
            });
        }

        public void Delete(Appointment appointment)
        {
            Appointments.Remove(appointment);
            AppointmentDeleted?.Invoke(this, new AppointmentDeletedEventArgs { Appointment = appointment });
        }

        protected override void OnInput(string line)
        {
            var f = line.Split('|');
            var appointment = f[0] == "add" ? new Appointment() : f.Length > 1 && int.TryParse(f[1], out var n) ? (Appointment)Appointments[n - 1] : null;
            switch (f[0])
            {
                case "add":
                case "edit":
                    var at = f[0] == "add" ? 1 : 2;
                    appointment.Start = Time(f[at]);
                    appointment.End = Time(f[at + 1]);
                    appointment.Subject = f[at + 2];
                    appointment.RecurrenceRule = RecurrencePatternHelper.TryParseRecurrencePattern(f.ElementAtOrDefault(at + 3), out var pattern)
                        ? new RecurrenceRule(pattern)
                        : null;
                    if (at == 1)
                    {
                        Add(appointment);
                    }
                    else
                    {
                        Edit(appointment);
                    }
                    break;
                case "occurrence":
                    var action = (ExceptionAction)Enum.Parse(typeof(ExceptionAction), f[3]);
                    EditOccurrence(appointment, Time(f[2]), action == ExceptionAction.Delete ? null
                        : appointment.Copy(Time(f[4]), Time(f[5]), f.ElementAtOrDefault(6) ?? appointment.Subject), action);
                    break;
                case "delete":
                    Delete(appointment);
                    break;
                default:
                    return;
            }
            Show();
        }

        static DateTime Time(string text) =>
            DateTime.ParseExact(text, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);

        void Show()
        {
            Console.WriteLine("Scheduler:");
            var number = 0;
            foreach (Appointment appointment in appointmentsSource)
            {
                var rule = appointment.RecurrenceRule;
                Console.WriteLine($"{++number}. {appointment}" + (rule == null ? "" : " | " + RecurrencePatternHelper.RecurrencePatternToString(rule.Pattern)
                    + string.Concat(rule.Exceptions.Select(x => $" | except {x.ExceptionDate:yyyy-MM-dd HH:mm}: {(object)x.Appointment ?? "deleted"}"))));
            }
        }
    }
}
