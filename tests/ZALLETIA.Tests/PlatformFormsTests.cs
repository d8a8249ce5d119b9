/*
 * Drives the platform's WinForms controls as a caller would: a wizard stepped with its own Back
 * and Next buttons, a progress list bound to a reporter, an input box answered by a timer that
 * types into it, licence dialogs answered by a DialogCloser, a side help panel toggled by its
 * button, and a wizard base with navigation switched off. Each test builds its controls in memory
 * and shows the owning form so that clicks, focus and events behave as on screen. Every modal call
 * is paired with something that closes it, and each form is disposed by its using block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZALLETIA.Products.Platform;
using ZALLETIA.Products.Platform.Forms;
using ZALLETIA.Products.Platform.Forms.Help;
using ZALLETIA.Products.Platform.ProgressReporting;

namespace ZALLETIA.Tests
{
    /// <summary>The platform forms, used as a library caller would use them; no modal dialog is left to block.</summary>
    public class PlatformFormsTests
    {
        /// <summary>
        /// Controls.Find with searchAllChildren set looks through nested containers; indexing the
        /// first match throws if no control has that name, so a renamed designer control fails the
        /// test here.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        [Fact]
        public void WizardMovesNextAndBackAndKeepsAPageWhoseLeaveIsCancelled()
        {
            using (Form form = new Form())
            {
                Wizard wizard = new Wizard();
                // Three pages, so that the cancelled move out of the middle page can be told apart
                // from a move back to the first.
                WizardPage[] pages = { new WizardPage(), new WizardPage(), new WizardPage() };
                List<int> visited = new List<int>();
                foreach (WizardPage page in pages)
                {
                    // Every page says it is available, so availability plays no part in where Next
                    // and Back go.
                    page.QueryAvailable += (s, e) => e.IsAvailable = true;
                }
                // The middle page refuses only a move to the last page; a move back to the first
                // is still allowed.
                pages[1].BeforePageLeave += (s, e) => e.Cancel = e.NextPage == pages[2];
                wizard.OnPageChanged += (s, e) => visited.Add(wizard.CurrentPage.Index);
                wizard.WizardPages.AddRange(pages);
                Button back = new Button(), next = new Button();
                wizard.BackButton = back;
                wizard.NextButton = next;
                form.Controls.AddRange(new Control[] { wizard, back, next });
                // Showing the form creates and shows the buttons; PerformClick raises Click only
                // on a control that can be selected.
                form.Show();

                next.PerformClick();
                // On the middle page both buttons are on.
                Assert.True(next.Enabled && back.Enabled);
                next.PerformClick();
                Assert.Same(pages[1], wizard.CurrentPage);
                back.PerformClick();
                // Back on the first page, Back is turned off again.
                Assert.False(back.Enabled);
                // Trace: 0 from showing the first page, 1 from the first Next, nothing from the
                // cancelled Next, and 0 from Back.
                Assert.Equal(new[] { 0, 1, 0 }, visited);
                // The last page was never entered, because its only approach was cancelled.
                Assert.True(pages[1].HasBeenVisited && !pages[2].HasBeenVisited);
            }
        }

        [Fact]
        public void ProgressListFollowsItsProgressReporter()
        {
            // The first task reports a percentage, the second only a status.
            ProgressTaskReport copy = new ProgressTaskReport("Copy");
            TaskReport index = new TaskReport("Index");
            using (Form form = new Form())
            {
                ProgressList list = new ProgressList();
                form.Controls.Add(list);
                form.Show();
                list.ProgressReporter = new ProgressReporter(copy, index);

                copy.Percent = 50;
                index.Status = TaskStatus.Completed;
                // Pumps pending messages, so that any updates the list posts to its own thread are
                // applied before the checks.
                Application.DoEvents();

                Assert.Equal(new[] { "Copy", "Index" }, list.Items.Cast<ProgressListItem>().Select(i => i.Text));
                Assert.Equal(ProgressListItemStatus.Progressing, list.Items[0].Status);
                Assert.Equal(50, list.Items[0].PercentComplete);
                Assert.Equal(ProgressListItemStatus.Complete, list.Items[1].Status);
                // The total is the mean of the items: (50 + 100 for the completed task) / 2 = 75.
                Assert.Equal(75, list.TotalItem.PercentComplete);
            }
            // Closed while the task runs, the list no longer follows it.
            copy.Percent = 60;
        }

        [Fact]
        public void InputBoxRefusesABlankAnswerAndAsksTheValidator()
        {
            // A blank answer, one the validator refuses, and one it accepts, in that order.
            string[] answers = { "   ", "bad", "good" };
            List<string> validated = new List<string>();
            int step = 0;
            // A Windows Forms timer ticks on the UI thread, so it keeps firing inside the modal
            // loop of InputBox.Show and can reach the open box.
            using (Timer driver = new Timer { Interval = 100 })
            {
                // Like a user: types each answer, then moves to OK and presses it when the answer lets
                // focus leave; once the answers run out, the dialog is cancelled.
                driver.Tick += (s, e) =>
                {
                    // Early ticks can come before the box has opened.
                    InputBox box = Application.OpenForms.OfType<InputBox>().FirstOrDefault();
                    if (box == null)
                    {
                        return;
                    }
                    // Reached only if all three answers were typed and the box is still open;
                    // cancelling it keeps the test from hanging.
                    if (step == answers.Length)
                    {
                        box.DialogResult = DialogResult.Cancel;
                        return;
                    }
                    Find<TextBox>(box, "InputBoxOutput").Focus();
                    Find<TextBox>(box, "InputBoxOutput").Text = answers[step++];
                    // A refused answer keeps focus in the text box, so Focus returns false and OK
                    // is pressed only for an answer that is let through.
                    if (Find<Button>(box, "buttonOK").Focus())
                    {
                        Find<Button>(box, "buttonOK").PerformClick();
                    }
                };
                driver.Start();
                InputBoxResult result = InputBox.Show("Name?", "Input", "", (s, e) =>
                {
                    validated.Add(e.Text);
                    // Only "bad" is refused; the message is set on every call but is shown only
                    // when refusing.
                    e.Cancel = e.Text == "bad";
                    e.Message = "Not bad";
                });

                Assert.True(result.OK);
                Assert.Equal("good", result.Text);
                // Distinct is used because an answer can be validated more than once, for instance
                // when focus leaves and again on OK.
                Assert.Equal(new[] { "   ", "bad", "good" }, validated.Distinct());
            }
        }

        [Fact]
        public void LicenceDialogsOpenAndClose()
        {
            // A fresh file name in the temp folder, so the licence starts with no file behind it.
            ProductLicence licence = new ProductLicence(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml"));
            using (LicenceView view = new LicenceView(licence))
            {
                Assert.Equal(licence.State.ToString(), Find<Label>(view, "statusLabel").Text);
            }
            // DialogCloser cancels each modal dialog opened while it lives and counts them in
            // Answered.
            using (DialogCloser closer = new DialogCloser())
            {
                Assert.Equal(DialogResult.Cancel, LicenceAgreementDialog.Show("Test Product", @"{\rtf1\ansi Terms}", true, true));
                Assert.Equal(DialogResult.Cancel, new LicensingDialog().ShowDialog());
                // One answer for each of the two dialogs above.
                Assert.Equal(2, closer.Answered);
            }
        }

        private class TestHelpConfig : HelpFileConfigBase
        {
            /// <summary>
            /// The base takes the config file and the folder its help file names are resolved
            /// against, here the config's own folder.
            /// </summary>
            public TestHelpConfig(string configFilePath) : base(configFilePath, Path.GetDirectoryName(configFilePath)) { }
        }

        [Fact]
        public void SideHelpProviderShowsAndHidesTheHelpPanel()
        {
            string config = Path.Combine(Path.GetTempPath(), "ZalletiaHelp" + Guid.NewGuid().ToString("N") + ".xml");
            // One topic, Start, naming a main help file and a side panel file with its source page
            // and title.
            File.WriteAllText(config, "<help helpfile=\"Main.chm\"><topic name=\"Start\" helptopic=\"start.htm\" helppanelfile=\"Panels.chm\" helppanelsource=\"start.htm\" helppaneltitle=\"Getting started\" /></help>");
            try
            {
                using (Form owner = new Form())
                {
                    // HelpItemName picks the Start topic from the config.
                    SideHelpProvider provider = new SideHelpProvider { HelpButton = new Button(), ParentForm = owner, HelpConfig = new TestHelpConfig(config), HelpItemName = "Start" };
                    owner.Show();

                    provider.HelpButton.PerformClick();
                    Assert.True(provider.IsSideHelpVisible);
                    Assert.Equal("Getting started", provider.SideHelp.Text);
                    // The panel URL joins the panel file, resolved in the config's folder, with
                    // the topic's source page.
                    Assert.Equal("mk:@MSITStore:" + Path.Combine(Path.GetDirectoryName(config), "Panels.chm") + "::/start.htm", provider.SideHelp.HelpFilePanelURL);
                    Assert.StartsWith("Hide", provider.HelpButton.Text);

                    provider.HelpButton.PerformClick();
                    // A second click hides the panel and drops it, so SideHelp is null.
                    Assert.Null(provider.SideHelp);
                    Assert.StartsWith("Show", provider.HelpButton.Text);
                }
            }
            finally
            {
                File.Delete(config);
            }
        }

        /// <summary>
        /// Makes the base wizard's protected Back and Next buttons and DisableNavigation reachable
        /// from the test.
        /// </summary>
        private class TestWizard : WizardBase
        {
            public Button NextButton { get { return Next; } }
            public Button BackButton { get { return Back; } }
            public void StopNavigation() { DisableNavigation(); }
        }

        [Fact]
        public void WizardKeepsNextAndBackOffWhileNavigationIsDisabled()
        {
            using (TestWizard wizard = new TestWizard())
            {
                wizard.Show();
                wizard.StopNavigation();
                // Enabling the buttons directly after navigation is disabled must not take effect.
                wizard.BackButton.Enabled = true;
                wizard.NextButton.Enabled = true;
                Assert.False(wizard.BackButton.Enabled);
                Assert.False(wizard.NextButton.Enabled);
            }
        }
    }
}
