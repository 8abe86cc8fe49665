using System.Threading.Tasks;
using PFlog4net;

namespace TORRARIO_PCServiceTool.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets the task run on without awaiting it; an exception it ends with is logged.
        /// </summary>
        public static void FireAndForget(this Task task)
        {
            task.ContinueWith(t => Log.Error(typeof(TaskExtensions), "Task failed", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
