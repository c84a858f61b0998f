-- SQL Server schema of the data clear tool's tables, as DataClear_DTS_Task.cs reads and writes them.
-- Task_TimeType: 0 fixed times (Task_SpecTime "HH:mm-0|HH:mm-1|", 1 = already run today),
-- 1 interval (Task_IntervalTime "HH:mm-HH:mm-seconds"). TaskType: 0 DLL (ModuleFileName, ModuleInstanceName),
-- 1 script (ExecProcedureName). Parameter rows belong to a task by Task_No.

CREATE TABLE DataClear_DTS_Task (
    Task_ID                int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Task_No                int            NOT NULL,
    TaskName               nvarchar(100)  NOT NULL,
    ModuleFileName         nvarchar(200)  NULL,
    ModuleInstanceName     nvarchar(200)  NULL,
    ExecProcedureName      nvarchar(200)  NULL,
    TaskType               tinyint        NOT NULL,
    TaskBeginDate          datetime       NOT NULL,
    TaskEndDate            datetime       NOT NULL,
    Task_TimeType          bit            NOT NULL,
    Task_SpecTime          nvarchar(500)  NOT NULL,
    Task_IntervalTime      nvarchar(50)   NOT NULL,
    TaskIsEActive          bit            NOT NULL,
    Parm_StartDate         nvarchar(20)   NOT NULL,
    Parm_RunDateNum        int            NOT NULL,
    Parm_StartDateExecName nvarchar(100)  NULL,
    Parm_EndDateExecName   nvarchar(100)  NULL,
    ParmIsEActive          bit            NOT NULL
);

CREATE TABLE DataClear_Task_Parm (
    Parm_Id       int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Parm_Name     nvarchar(100) NOT NULL,
    Parm_Value    nvarchar(500) NULL,
    Parm_ExecName nvarchar(100) NOT NULL,
    Task_No       int           NOT NULL
);
