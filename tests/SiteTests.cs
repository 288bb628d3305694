/*
 * Checks the site over HTTP: the host page markup, and the domain service's query and change-set
 * endpoints, with results read straight from the table through Site. Entity and Entry build the
 * XML for one change-set entry. Submit posts them together and turns an HTTP failure into its
 * status code. Each service test seeds the table first, since the ids here are created once for
 * the class.
 */
using System;
using System.Net;
using Xunit;

namespace Scheduler.Tests
{
    public class SiteTests
    {
        const string Service = "DataService.axd/Silverlight_RIA_Entity-Web-SchedulerService/";
        const string Entities = "http://schemas.datacontract.org/2004/07/Silverlight_RIA_Entity.Web";
        static readonly Guid Kept = Guid.NewGuid(), Changed = Guid.NewGuid(), Deleted = Guid.NewGuid(), Added = Guid.NewGuid();
        static readonly DateTime Start = new DateTime(2026, 12, 14, 8, 0, 0);

        [Fact]
        public void HostPageHoldsFormAndSilverlightObject()
        {
            var page = new WebClient().DownloadString(Site.Root + "Default.aspx");

            Assert.Contains("id=\"form1\"", page);
            Assert.Contains("type=\"application/x-silverlight-2\"", page);
            Assert.Contains("<param name=\"source\" value=\"ClientBin/Silverlight_RIA_Entity.xap\" />", page);
        }

        [Fact]
        public void DomainServiceQueriesRowsAndSavesChangeSet()
        {
            Site.Store((Kept, "Kept", Start, "FREQ=DAILY;COUNT=5", "exceptions"), (Changed, "Old", Start.AddDays(1), null, null),
                (Deleted, "Deleted", Start.AddDays(2), null, null));

            var rows = new WebClient().DownloadString(Site.Root + Service + "GetSqlAppointments");
            // The Kept row must come back with its times exactly as stored, without an offset, and
            // with its unset columns sent as i:nil.
            Assert.Contains("<End>2026-12-14T09:00:00</End><ExceptionAppointments>exceptions</ExceptionAppointments><IsAllDayEvent>false</IsAllDayEvent>"
                + "<Location i:nil=\"true\"/><ProductLine i:nil=\"true\"/><RecurrencePattern>FREQ=DAILY;COUNT=5</RecurrencePattern>"
                + $"<Start>2026-12-14T08:00:00</Start><Subject>Kept</Subject><TimeZoneString i:nil=\"true\"/><Type>0</Type><UniqueId>{Kept}</UniqueId>", rows);
            Assert.Contains("<Subject>Old</Subject>", rows);
            Assert.Contains("<Subject>Deleted</Subject>", rows);

            // One change set inserts on day 3, updates the day 1 row from Old to New, and deletes
            // the day 2 row. Ordered by start, that leaves Kept, New and Added.
            Assert.Equal(HttpStatusCode.OK, Submit(Entry("Insert", Added, "Added", 3), Entry("Update", Changed, "New", 1, "Old"), Entry("Delete", Deleted, "Deleted", 2)));
            Assert.Equal(new[] { "Kept", "New", "Added" }, Array.ConvertAll(Site.Rows().ToArray(), r => (string)r[0]));
        }

        [Fact]
        public void DomainServiceRefusesUpdateOfMissingRowAndSavesNothing()
        {
            Site.Store((Kept, "Kept", Start, null, null));

            // Changed was never stored, so the update fails. The insert sent in the same set must
            // not be saved either.
            Assert.Equal(HttpStatusCode.InternalServerError, Submit(Entry("Insert", Added, "Added", 1), Entry("Update", Changed, "New", 2, "Old")));
            Assert.Equal("Kept", (string)Assert.Single(Site.Rows())[0]);
        }

        /// <summary>
        /// Inserts and deletes send a nil Original. An update sends the old subject with the same
        /// id and times.
        /// </summary>
        static string Entry(string operation, Guid id, string subject, int day, string originalSubject = null) =>
            $"<ChangeSetEntry>{Entity("Entity", id, subject, day)}<Operation>{operation}</Operation>"
            + (originalSubject == null ? "<Original i:nil='true'/>" : Entity("Original", id, originalSubject, day)) + "</ChangeSetEntry>";

        /// <summary>
        /// Times use the sortable "s" format. With day 3, start is 2026-12-17T08:00:00 and end is
        /// 09:00:00.
        /// </summary>
        static string Entity(string member, Guid id, string subject, int day) =>
            $"<{member} i:type='d:SqlAppointments' xmlns:d='{Entities}'><d:End>{Start.AddDays(day).AddHours(1):s}</d:End><d:IsAllDayEvent>false</d:IsAllDayEvent>"
            + $"<d:Start>{Start.AddDays(day):s}</d:Start><d:Subject>{subject}</d:Subject><d:Type>0</d:Type><d:UniqueId>{id}</d:UniqueId></{member}>";

        static HttpStatusCode Submit(params string[] entries)
        {
            try
            {
                new WebClient().UploadString(Site.Root + Service + "SubmitChanges",
                    $"<ArrayOfChangeSetEntry xmlns='DataService' xmlns:i='http://www.w3.org/2001/XMLSchema-instance'>{string.Concat(entries)}</ArrayOfChangeSetEntry>");
                return HttpStatusCode.OK;
            }
            catch (WebException e)
            {
                // WebClient throws on a non-success status, and the status is read from the
                // response carried by the exception.
                return ((HttpWebResponse)e.Response).StatusCode;
            }
        }
    }
}
