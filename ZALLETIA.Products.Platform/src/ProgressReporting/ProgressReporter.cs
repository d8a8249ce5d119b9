/*
 * Merges several task reports into one overall percentage and one change notification. The
 * constructor subscribes to each task's status change, and to percent change for tasks that carry
 * a percentage. All of these go to one handler that raises PercentCompleteChanged, and listeners
 * then read PercentComplete, which is worked out again on every read.
 */
using System;
using System.Collections.Generic;

namespace ZALLETIA.Products.Platform.ProgressReporting
{
    /// <summary>
    /// Reports the progress of a set of tasks. The overall percentage is the mean of the tasks'
    /// percentages, a completed task counting as 100 and a task without percentages as 0 until it
    /// completes.
    /// </summary>
    public class ProgressReporter
    {
        /// <summary>
        /// Filled only in the constructor, so TaskCount and the GetTask indexes stay fixed.
        /// </summary>
        private List<TaskReport> m_Tasks = new List<TaskReport>();

        public ProgressReporter(params TaskReport[] tasks)
        {
            foreach (TaskReport task in tasks)
            {
                m_Tasks.Add(task);
                task.StatusChanged += new EventHandler(Task_Changed);
                ProgressTaskReport progressTask = task as ProgressTaskReport;
                if (progressTask != null)
                {
                    progressTask.PercentChanged += new EventHandler(Task_Changed);
                }
            }
        }

        public int TaskCount
        {
            get { return m_Tasks.Count; }
        }

        public TaskReport GetTask(int index)
        {
            return m_Tasks[index];
        }

        public double PercentComplete
        {
            get
            {
                // With no tasks the result is 0 instead of the NaN that a 0/0 division would give.
                if (m_Tasks.Count == 0)
                {
                    return 0;
                }

                double total = 0;
                foreach (TaskReport task in m_Tasks)
                {
                    ProgressTaskReport progressTask = task as ProgressTaskReport;
                    // Completed is tested first, so a finished task counts 100 whatever its
                    // Percent; e.g. one Completed task, one at 40 and one plain Pending task give
                    // (100+40+0)/3 ≈ 46.7.
                    if (task.Status == TaskStatus.Completed)
                    {
                        total += 100;
                    }
                    else if (progressTask != null)
                    {
                        total += progressTask.Percent;
                    }
                }
                return total / m_Tasks.Count;
            }
        }

        public event EventHandler PercentCompleteChanged;

        private void Task_Changed(object sender, EventArgs e)
        {
            // Copied to a local so the null check and the call see the same delegate.
            EventHandler handler = PercentCompleteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
