-- The table behind the ScheduleModel's SqlAppointments entity set.
CREATE TABLE IF NOT EXISTS "SqlAppointments" (
    "UniqueId" uuid PRIMARY KEY,
    "Subject" varchar(100),
    "Body" varchar(500),
    "Start" timestamp NOT NULL,
    "End" timestamp NOT NULL,
    "IsAllDayEvent" boolean NOT NULL,
    "Location" varchar(200),
    "Url" varchar(200),
    "Type" integer NOT NULL,
    "RecurrencePattern" varchar(100),
    "TimeZoneString" varchar(100),
    "Developer" varchar(50),
    "ProductLine" varchar(50),
    "ExceptionAppointments" varchar(4000)
);
