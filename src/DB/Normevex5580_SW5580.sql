-- Schema and data of the program's SQLite database, c:\users\public\documents\normevex\Normevex5580_SW5580.db.
-- The real filter designs are not in this repository: the filter ranges and their FIR taps below
-- are placeholders (a 5-tap binomial low-pass in Q15) that let the program's jobs run.

CREATE TABLE [Signal_FilterRange] (
    [ID] INTEGER PRIMARY KEY NOT NULL,
    [BandPassID] VARCHAR(3) NULL,
    [RangeStart] VARCHAR(10) NULL,
    [RangeEnd] VARCHAR(10) NULL,
    [Decimation] INTEGER NULL,
    CONSTRAINT [SIGNAL_FILTERRANGE_BPID_RANGEEND] UNIQUE ([BandPassID], [RangeEnd]),
    CONSTRAINT [SIGNAL_FILTERRANGE_BPID_RANGESTART] UNIQUE ([BandPassID], [RangeStart])
);

CREATE TABLE [Signal_FilterRangeToTaps] (
    [ID] INTEGER PRIMARY KEY NOT NULL,
    [FilterId] INTEGER NULL REFERENCES [Signal_FilterRange] ([ID]),
    [Description] VARCHAR(5) NULL,
    [Scale] INTEGER DEFAULT 0 NULL
);

CREATE TABLE [Signal_FilterTaps] (
    [ID] INTEGER PRIMARY KEY NOT NULL,
    [FilterId] INTEGER NULL REFERENCES [Signal_FilterRangeToTaps] ([ID]),
    [Value] INTEGER NULL
);

CREATE TABLE [Signal_FullScaleRange] (
    [ID] INTEGER PRIMARY KEY NOT NULL,
    [Description] VARCHAR(50) NULL,
    [RangeStart] INTEGER NULL,
    [RangeEnd] INTEGER NULL,
    [OutputMeasure] VARCHAR(50) NULL
);

INSERT INTO [Signal_FilterRange] ([ID], [BandPassID], [RangeStart], [RangeEnd], [Decimation]) VALUES
    (1, '0-0', 'No Filter', 'No Filter', 0),
    (2, '1-2', '10 Hz', '1000 Hz', 0),
    (3, '2-3', '5 Hz', '500 Hz', 1),
    (4, '3-5', '2 Hz', '200 Hz', 7);

INSERT INTO [Signal_FilterRangeToTaps] ([ID], [FilterId], [Description], [Scale]) VALUES
    (1, 2, 'FIR1', 15),
    (2, 3, 'FIR1', 15),
    (3, 3, 'FIR2', 15),
    (4, 4, 'FIR2', 15);

INSERT INTO [Signal_FilterTaps] ([FilterId], [Value]) VALUES
    (1, 2048), (1, 8192), (1, 12288), (1, 8192), (1, 2048),
    (2, 2048), (2, 8192), (2, 12288), (2, 8192), (2, 2048),
    (3, 2048), (3, 8192), (3, 12288), (3, 8192), (3, 2048),
    (4, 2048), (4, 8192), (4, 12288), (4, 8192), (4, 2048);
