using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZALLETIA.Tests
{
    /// <summary>
    /// Closes the modal dialogs a test does not expect, so that none blocks the run: while it lives,
    /// a WinForms timer (ticking inside any modal loop on the test's thread) answers the topmost
    /// modal form with Cancel, or with OK when that form refused Cancel on the previous tick.
    /// </summary>
    internal sealed class DialogCloser : IDisposable
    {
        private readonly Timer m_Timer = new Timer { Interval = 100 };
        private Form m_LastAnswered;

        public DialogCloser()
        {
            m_Timer.Tick += Timer_Tick;
            m_Timer.Start();
        }

        /// <summary>Answers for forms with a given caption, each used once, before the default answer.</summary>
        public Dictionary<string, Action<Form>> Answers { get; } = new Dictionary<string, Action<Form>>();

        /// <summary>The number of dialogs answered so far.</summary>
        public int Answered { get; private set; }

        private void Timer_Tick(object sender, EventArgs e)
        {
            Form top = null;
            foreach (Form form in Application.OpenForms)
            {
                if (form.Modal)
                {
                    top = form;
                }
            }
            if (top == null)
            {
                return;
            }

            Action<Form> answer;
            if (Answers.TryGetValue(top.Text, out answer))
            {
                Answers.Remove(top.Text);
                answer(top);
                Answered++;
                return;
            }

            top.DialogResult = top == m_LastAnswered ? DialogResult.OK : DialogResult.Cancel;
            m_LastAnswered = top;
            Answered++;
        }

        public void Dispose()
        {
            m_Timer.Dispose();
        }
    }
}
