/*
 * Shared helpers for the tests: the site address, direct SQL against the PostgreSQL appointments
 * table, seeding and reading that table, and starting the client from the XAP with console output
 * captured. Times go into the table as UTC. Shown and Stored convert between that and the local
 * text the client uses. Every test goes through the one table and the process-wide Console, so the
 * assembly attribute runs the tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Scheduler.Tests
{
    /// <summary>The running site and its database, and the client started from the site's XAP.</summary>
    static class Site
    {
        /// <summary>
        /// The port comes from the PORT variable, or 8080 when it is unset.
        /// </summary>
        internal static readonly string Root = $"http://127.0.0.1:{Environment.GetEnvironmentVariable("PORT") ?? "8080"}/";
        internal static readonly Uri Xap = new Uri(Root + "ClientBin/Silverlight_RIA_Entity.xap");
        const string Connection = "Host=127.0.0.1;Database=schedule;Username=scheduler;Password=scheduler";

        internal static List<object[]> Query(string sql, params object[] values)
        {
            // Opens a new connection for each call. Statements that return no rows, such as
            // TRUNCATE or INSERT, give an empty list.
            using (var connection = new NpgsqlConnection(Connection))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                for (var i = 0; i < values.Length; i++)
                {
                    // Values bind to @p0, @p1 and so on in order. Null goes in as DBNull.Value,
                    // the form ADO.NET uses for SQL NULL.
                    command.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
                }
                using (var reader = command.ExecuteReader())
                {
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        // DBNull turns back into null, so tests can compare rows with plain nulls.
                        rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                    }
                    return rows;
                }
            }
        }

        /// <summary>Empties the table, then stores each appointment (id, subject, start in UTC, pattern, exceptions) for an hour.</summary>
        internal static void Store(params (Guid Id, string Subject, DateTime Start, string Pattern, string Exceptions)[] appointments)
        {
            // Names are quoted because PostgreSQL folds unquoted identifiers to lower case.
            Query("TRUNCATE \"SqlAppointments\"");
            foreach (var a in appointments)
            {
                // Every seeded row lasts one hour, is not all-day, and has type 0.
                Query("INSERT INTO \"SqlAppointments\" (\"UniqueId\", \"Subject\", \"Start\", \"End\", \"IsAllDayEvent\", \"Type\", \"RecurrencePattern\", \"ExceptionAppointments\")"
                    + " VALUES (@p0, @p1, @p2, @p3, false, 0, @p4, @p5)", a.Id, a.Subject, a.Start, a.Start.AddHours(1), a.Pattern, a.Exceptions);
            }
        }

        internal static List<object[]> Rows() =>
            Query("SELECT \"Subject\", \"Start\", \"End\", \"Type\", \"RecurrencePattern\", \"ExceptionAppointments\" FROM \"SqlAppointments\" ORDER BY \"Start\"");

        /// <summary>Starts the client, types each line into it, and returns what it wrote.</summary>
        internal static string Client(params string[] input)
        {
            var output = new StringWriter();
            // Output and error both go to one writer, so whatever the client reports shows up in
            // the returned text.
            Console.SetOut(output);
            Console.SetError(output);
            Launcher.Start(Xap);
            foreach (var line in input)
            {
                Launcher.Input(line);
            }
            return output.ToString();
        }

        /// <summary>How the client shows a time stored in UTC.</summary>
        internal static string Shown(DateTime utc) => DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToLocalTime().ToString("yyyy-MM-dd HH:mm");

        /// <summary>How a time typed into the client is stored.</summary>
        internal static DateTime Stored(string local) => DateTime.Parse(local).ToUniversalTime();
    }
}
