/*
 * Process-wide progress counters shared between the directory services, which write them, and any
 * reader such as the user interface. SetStepsToComplete starts a run, MakeStep counts every
 * attempted file and MakeTrueStep counts files that finished without an exception.
 */
namespace Daltaria.Service.DirectorySecurity
{
    public static class ProgressStatus
    {
        public static uint StepsToComplete { get; private set; }

        public static uint StepsCompleted { get; private set; }

        public static uint TrueStepsCompleted { get; private set; }

        /// <summary>
        /// True only between a SetStepsToComplete call and the next Reset, telling readers that the
        /// counters describe a started run.
        /// </summary>
        public static bool CanUseFields { get; private set; }

        /// <summary>
        /// Clears the counters and marks them unusable until a service starts its next run.
        /// </summary>
        public static void Reset()
        {
            StepsToComplete = 0u;
            StepsCompleted = 0u;
            TrueStepsCompleted = 0u;
            CanUseFields = false;
        }

        internal static void SetStepsToComplete(uint steps)
        {
            StepsToComplete = steps;
            StepsCompleted = 0u;
            TrueStepsCompleted = 0u;
            CanUseFields = true;
        }

        internal static void MakeStep()
        {
            StepsCompleted++;
        }

        internal static void MakeTrueStep()
        {
            TrueStepsCompleted++;
        }
    }
}
