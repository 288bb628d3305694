/*
 * Runs the client end to end. Each test seeds the appointments table with Site.Store, starts the
 * client from the site's XAP with Site.Client, and types lines in the add, edit, occurrence and
 * delete forms that the scheduler reads. It then checks both the captured console text and the
 * rows read back with Site.Rows. Expected list lines are built from stored UTC times through
 * Site.Shown, so they hold in any local time zone. A second Site.Client call with no input acts as
 * a reload and shows what the database kept. One test checks the exception string helper alone,
 * across two cultures.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Silverlight_RIA_Entity;
using Silverlight_RIA_Entity.Web;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Scheduler;
using Xunit;

namespace Scheduler.Tests
{
    public class ClientTests
    {
        /// <summary>
        /// Stored as a UTC time by Site.Store, so the client shows it shifted to the local zone.
        /// </summary>
        static readonly DateTime Start = new DateTime(2026, 12, 14, 8, 0, 0);

        /// <summary>
        /// Builds an expected list line: Store gives every seeded row one hour, so the end is start
        /// plus one hour. In a UTC+1 zone, Line(1, Start, "Plain") gives "1. 2026-12-14 09:00 -
        /// 2026-12-14 10:00 Plain\n".
        /// </summary>
        static string Line(int number, DateTime utc, string rest) =>
            $"{number}. {Site.Shown(utc)} - {Site.Shown(utc.AddHours(1))} {rest}\n";

        [Fact]
        public void StartLoadsXapAndWiresMainPage()
        {
            Site.Store();
            Site.Client();

            var application = Application.Current;
            // The page must be the root visual, its "DDS" source must use SchedulerContext, and
            // the scheduler must have its appointments bound even with an empty table.
            var page = Assert.IsType<MainPage>(application.RootVisual);
            Assert.IsType<SchedulerContext>(((DomainDataSource)page.FindName("DDS")).DomainContext);
            Assert.NotNull(((RadScheduler)page.FindName("xRadScheduler")).AppointmentsSource);
            Assert.Same(Assert.Single(application.ApplicationLifetimeObjects), RiaContext.Current);
        }

        [Fact]
        public void LoadShowsStoredAppointmentsWithRulesAndExceptions()
        {
            // Occurrences are split by '|' and fields by '`'. The first holds only a date, which
            // is expected back as "deleted". The second carries a full replacement appointment.
            // Its times are expected verbatim, not passed through Site.Shown.
            var exceptions = "12/18/2026 09:00:00|12/20/2026 09:00:00`12/20/2026 11:00:00`"
                + $"12/20/2026 12:00:00`Moved`Body`False`Room`Url`{Guid.NewGuid()}`1`|";
            Site.Store((Guid.NewGuid(), "Plain", Start, null, null), (Guid.NewGuid(), "Daily", Start.AddDays(1), "FREQ=DAILY;COUNT=5", null),
                (Guid.NewGuid(), "Series", Start.AddDays(2), "FREQ=WEEKLY;BYDAY=MO,WE", exceptions),
                (Guid.NewGuid(), "Unreadable", Start.AddDays(3), "FREQ=HOURLY", exceptions));

            var output = Site.Client();

            Assert.Contains(Line(1, Start, "Plain"), output);
            Assert.Contains(Line(2, Start.AddDays(1), "Daily | FREQ=DAILY;COUNT=5"), output);
            Assert.Contains(Line(3, Start.AddDays(2), "Series | FREQ=WEEKLY;BYDAY=MO,WE | except 2026-12-18 09:00: deleted"
                + " | except 2026-12-20 09:00: 2026-12-20 11:00 - 2026-12-20 12:00 Moved"), output);
            Assert.Contains(Line(4, Start.AddDays(3), "Unreadable"), output);
        }

        /// <summary>Also: a time is shown after a reload as it was typed, in any time zone.</summary>
        [Fact]
        public void AddStoresRowsAndAlerts()
        {
            Site.Store();

            var output = Site.Client("add|2026-12-14 09:00|2026-12-14 10:00|Meeting", "add|2026-12-15 09:00|2026-12-15 10:00|Daily|FREQ=DAILY;COUNT=5");

            // Each successful add must give its own alert, so two adds must give two matches.
            Assert.Equal(2, Regex.Matches(output, "Alert: Added!").Count);
            var rows = Site.Rows();
            // Columns follow Site.Rows: subject, start, end, type, pattern, exceptions. Stored
            // turns the typed local time into the expected UTC value, and rows come ordered by
            // start.
            Assert.Equal(new object[] { "Meeting", Site.Stored("2026-12-14 09:00"), Site.Stored("2026-12-14 10:00"), 0, null, null }, rows[0]);
            Assert.Equal(new object[] { "Daily", Site.Stored("2026-12-15 09:00"), Site.Stored("2026-12-15 10:00"), 0, "FREQ=DAILY;COUNT=5", null }, rows[1]);
            // A fresh client with no input shows the stored time converted back to exactly what
            // was typed.
            Assert.Contains("1. 2026-12-14 09:00 - 2026-12-14 10:00 Meeting\n", Site.Client());
        }

        /// <summary>Also: a series edited into a plain appointment loses its stored pattern; a refused edit is not alerted as saved.</summary>
        [Fact]
        public void EditStoresFieldsAndPattern()
        {
            Site.Store((Guid.NewGuid(), "Daily", Start, "FREQ=DAILY;COUNT=5", null));

            // The trailing '|' passes an empty pattern field. It has no FREQ, so the parser fails,
            // the rule becomes null, and the stored pattern must then be null.
            var output = Site.Client("edit|1|2026-12-15 13:00|2026-12-15 14:30|Review|");

            Assert.Contains("Alert: Updated!", output);
            Assert.Equal(new object[] { "Review", Site.Stored("2026-12-15 13:00"), Site.Stored("2026-12-15 14:30"), 0, null, null }, Site.Rows().Single());
            Assert.Contains("1. 2026-12-15 13:00 - 2026-12-15 14:30 Review\n", Site.Client());

            // Another user removes the row meanwhile: the site refuses the edit, and the alert says so.
            Site.Store();
            // The client from the previous Site.Client call is still running and still lists the
            // removed row as 1. Console output is captured anew so that only this edit's text is
            // checked.
            var refused = new StringWriter();
            Console.SetOut(refused);
            Launcher.Input("edit|1|2026-12-15 15:00|2026-12-15 16:00|Late|");
            Assert.DoesNotContain("Updated!", refused.ToString());
            Assert.Contains("Alert: ", refused.ToString());
        }

        /// <summary>A moved and a deleted occurrence are both stored, and both come back after a reload.</summary>
        [Fact]
        public void OccurrenceEditsStoreSeriesExceptions()
        {
            Site.Store((Guid.NewGuid(), "Daily", Start, "FREQ=DAILY;COUNT=5", null));
            // The occurrences on the series' second and third days, written as the client shows
            // them in local time.
            string moved = Site.Shown(Start.AddDays(1)), deleted = Site.Shown(Start.AddDays(2));

            // The Move line gives no subject, so the copy keeps the series subject "Daily". Delete
            // passes no replacement.
            var output = Site.Client($"occurrence|1|{moved}|Move|2026-12-15 15:00|2026-12-15 16:00", $"occurrence|1|{deleted}|Delete");

            Assert.Equal(2, Regex.Matches(output, "Alert: Updated!").Count);
            // Column 5 holds the exceptions string. It must decode into the two exceptions in the
            // order they were made.
            var exceptions = new RecurrenceExceptionHelper().RecreateExceptions((string)Site.Rows().Single()[5]);
            // Exception dates come back as the local times typed, not converted to UTC like
            // appointment starts.
            Assert.Equal(new[] { DateTime.Parse(moved), DateTime.Parse(deleted) }, exceptions.Select(x => x.ExceptionDate));
            Assert.Equal(new[] { DateTime.Parse("2026-12-15 15:00"), DateTime.Parse("2026-12-15 16:00") }, new[] { exceptions[0].Appointment.Start, exceptions[0].Appointment.End });
            Assert.Null(exceptions[1].Appointment);
            Assert.Contains(Line(1, Start, $"Daily | FREQ=DAILY;COUNT=5 | except {moved}: 2026-12-15 15:00 - 2026-12-15 16:00 Daily | except {deleted}: deleted"), Site.Client());
        }

        [Fact]
        public void DeleteRemovesRowAndAlerts()
        {
            Site.Store((Guid.NewGuid(), "First", Start, null, null), (Guid.NewGuid(), "Second", Start.AddDays(1), null, null));

            Assert.Contains("Alert: Removed!", Site.Client("delete|1"));
            Assert.Equal("Second", Site.Rows().Single()[0]);
        }

        [Fact]
        public void ExceptionStringGivesBackDeletedAndReplacedOccurrences()
        {
            var helper = new RecurrenceExceptionHelper();
            // The subject holds both separators seen in the stored string, and the URL holds an
            // escaped one, so the round trip shows that they survive.
            var replacement = new Appointment
            {
                Start = new DateTime(2026, 12, 16, 11, 0, 0), End = new DateTime(2026, 12, 16, 12, 30, 0), Subject = "Moved | `here`", Body = "Body",
                IsAllDayEvent = true, Location = "Room", Url = "http://127.0.0.1/a%7Cb"
            };

            // Written under one culture, read under another.
            var culture = CultureInfo.CurrentCulture;
            // de-DE and en-US write dates and numbers differently, so writing under one and
            // reading under the other shows that the format does not follow the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var text = helper.MakeExceptionsString(new List<ExceptionOccurrence>
            {
                new ExceptionOccurrence { ExceptionDate = new DateTime(2026, 12, 15, 9, 0, 0) },
                new ExceptionOccurrence { ExceptionDate = new DateTime(2026, 12, 16, 9, 0, 0), Appointment = replacement }
            });
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            var back = helper.RecreateExceptions(text);
            // Restores the caller's culture before asserting, so a failed assert leaves later
            // tests unaffected.
            CultureInfo.CurrentCulture = culture;

            Assert.Equal(new[] { new DateTime(2026, 12, 15, 9, 0, 0), new DateTime(2026, 12, 16, 9, 0, 0) }, back.Select(x => x.ExceptionDate));
            Assert.Null(back[0].Appointment);
            var a = back[1].Appointment;
            // UniqueId is compared too, so the replacement keeps its identity through the string.
            Assert.Equal(new object[] { replacement.Start, replacement.End, "Moved | `here`", "Body", true, "Room", "http://127.0.0.1/a%7Cb", replacement.UniqueId },
                new object[] { a.Start, a.End, a.Subject, a.Body, a.IsAllDayEvent, a.Location, a.Url, a.UniqueId });
            // An empty string gives an empty list, not an error.
            Assert.Empty(helper.RecreateExceptions(""));
        }

        [Fact]
        public void UnhandledErrorIsReportedToThePageAndClientGoesOn()
        {
            Site.Store();

            // The first subject is one character over the 100 limit named in the expected message.
            // The second add must still work afterwards.
            var output = Site.Client("add|2026-12-14 09:00|2026-12-14 10:00|" + new string('x', 101), "add|2026-12-14 11:00|2026-12-14 12:00|Short");

            // The error is expected as script text in the page, and only the short subject may be
            // stored.
            Assert.Contains("throw new Error(\"Unhandled Error in Silverlight Application The field Subject must be a string with a maximum length of 100.", output);
            Assert.Equal("Short", Site.Rows().Single()[0]);
        }
    }
}
