/*
 * Keeps the wizard's ordered list of pages and mirrors it into the wizard's child controls.
 * Inserting a page also adds it to the wizard's Controls if absent, and makes it the current page
 * when none is set. Removing a page takes it out of Controls. After each insert, removal or
 * replacement, every page's Index is rewritten to its list position, which GetNextItem and
 * GetPrevItem rely on to find neighbours.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
namespace ZALLETIA.Products.Platform.Forms
{
    public class WizardPageCollection : System.Collections.CollectionBase
    {
        private Wizard wizardControl;

        public WizardPage this[int index]
        {
            get
            {
                return List[index] as WizardPage;
            }
        }

        public void Add(WizardPage wizardPage)
        {
            List.Add(wizardPage);
        }

        public void AddRange(WizardPage[] wizardPages)
        {
            for (int i = 0; i < wizardPages.GetLength(0); i++)
            {
                List.Add(wizardPages[i]);
            }
        }


        public WizardPageCollection(Wizard wizard)
        {
            wizardControl = wizard;
        }

        /// <summary>
        /// Unlike Add, this skips a page already in the list, so registering twice leaves one
        /// entry.
        /// </summary>
        internal void RegisterPage(WizardPage wizardPage)
        {
            if (!this.List.Contains(wizardPage))
                this.List.Add(wizardPage);
        }

        internal void UnRegisterPage(WizardPage wizardPage)
        {
            if (this.List.Contains(wizardPage))
                this.List.Remove(wizardPage);
        }
        internal int GetItemIndex(WizardPage wizardPage)
        {
            return this.InnerList.IndexOf(wizardPage);
        }
        internal WizardPage GetNextItem(WizardPage wizardPage)
        {
            int i = GetItemIndex(wizardPage);
            // With 3 pages, index 2 is the last one because 2 >= 3 - 1, so the result is null; -1
            // means the page is not in the list.
            if (i < 0 || i >= Count - 1) return null;

            WizardPage nextPage = this[i + 1];
            return nextPage;
        }
        internal WizardPage GetPrevItem(WizardPage wizardPage)
        {
            int i = GetItemIndex(wizardPage);
            // Both index 0 (the first page) and -1 (an absent page) give null.
            if (i < 1) return null;

            WizardPage nextPage = this[i - 1];
            return nextPage;
        }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);

            if (!wizardControl.Controls.Contains(value as Control))
            {
                wizardControl.Controls.Add(value as Control);
            }

            // Only a page inserted while no page is current becomes current; later inserts leave
            // the current page unchanged.
            if (this.wizardControl != null && this.wizardControl.CurrentPage == null)
            {
                this.wizardControl.CurrentPage = value as WizardPage;
            }

            UpdatePageIndexes();
        }


        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            if (wizardControl.Controls.Contains(value as Control))
            {
                wizardControl.Controls.Remove(value as Control);
            }

            UpdatePageIndexes();
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
            UpdatePageIndexes();
        }

        /// <summary>
        /// For example, removing the page at position 1 from three pages gives the former third
        /// page Index 1.
        /// </summary>
        private void UpdatePageIndexes()
        {
            try
            {
                for (int i = 0; i < Count; i++)
                {
                    this[i].Index = i;
                }
            }
            catch
            {
                // Any error here is swallowed.
            }
        }
    }
}
