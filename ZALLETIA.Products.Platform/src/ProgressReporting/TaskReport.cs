using System;

namespace ZALLETIA.Products.Platform.ProgressReporting
{
    /// <summary>
    /// Reports the status of one named task.
    /// </summary>
    public class TaskReport
    {
        private string m_Name;
        private TaskStatus m_Status = TaskStatus.Pending;

        public TaskReport(string name)
        {
            m_Name = name;
        }

        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// Setting a different status raises <see cref="StatusChanged"/>.
        /// </summary>
        public TaskStatus Status
        {
            get { return m_Status; }
            set
            {
                if (m_Status != value)
                {
                    m_Status = value;
                    EventHandler handler = StatusChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }

        public event EventHandler StatusChanged;
    }

    /// <summary>
    /// A <see cref="TaskReport"/> that also reports the percentage of the task done.
    /// </summary>
    public class ProgressTaskReport : TaskReport
    {
        private double m_Percent;

        public ProgressTaskReport(string name)
            : base(name)
        {
        }

        /// <summary>
        /// The percentage done, 0 to 100; setting a different value raises <see cref="PercentChanged"/>.
        /// </summary>
        public double Percent
        {
            get { return m_Percent; }
            set
            {
                if (m_Percent != value)
                {
                    m_Percent = value;
                    EventHandler handler = PercentChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }

        public event EventHandler PercentChanged;
    }
}
