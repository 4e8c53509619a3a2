-- ht_dail: the visiting-records tables that HTSQLServerDB reads.
CREATE TABLE [InterView_LRecord] (
    [FlowID] varchar(50) NOT NULL PRIMARY KEY,
    [OwnlochusDict] nvarchar(50),
    [UserName] nvarchar(50),
    [CrmCode] varchar(50),
    [AppraiseFlag] int,
    [VisitType] int,
    [WinSerialNo] int,
    [StartTime] datetime,
    [EndTime] datetime,
    [RecTimeLen] int
);
CREATE TABLE [VisitorInfo] (
    [VisitorNo] varchar(50) NOT NULL PRIMARY KEY,
    [Name] nvarchar(50),
    [Relation] nvarchar(20),
    [Id] varchar(30),
    [Address] nvarchar(200)
);
CREATE TABLE [LRecord] (
    [FlowID] varchar(50) NOT NULL,
    [ServiceNo] int,
    [SerialNo] varchar(50)
);
CREATE TABLE [MeetRecord] (
    [FlowId] varchar(50) NOT NULL PRIMARY KEY,
    [VisitType] int,
    [AllVisitorNo] varchar(200),
    [TpVisitor] nvarchar(50),
    [TpUnits] nvarchar(100),
    [TpRatifier] nvarchar(50),
    [TpOrganizer] nvarchar(50),
    [Desp] nvarchar(200)
);
