/*
 * Run states for cases, tests and steps; new ones start as NotExecuted.
 */
namespace MileBex.Modules.CertificationTool.SimpleView
{
    public enum TestStatus
    {
        Failed = 0,
        Success = 1,
        NotExecuted = 2,
        Skipped = 3
    }
}
