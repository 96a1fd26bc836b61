/*
 * Opens the real form and checks what a user sees at start: a title ending in a three-part number,
 * six tab pages in a fixed order, and a disclaimer panel that was visible at some point but is not
 * visible at the end. Parallel test runs are switched off for the whole assembly.
 */
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NewMakeSFRPackage_OWHM;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class StartTests
    {
        /// <summary>
        /// Reads a private instance field of the form by name through reflection. A wrong name
        /// makes GetField return null, so the call throws.
        /// </summary>
        static T Field<T>(Form f, string name) =>
            (T)typeof(FormMakeSFR_OWHM).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);

        [Fact]
        public void StartShowsTitleTabsAndDisclaimer()
        {
            var form = new FormMakeSFR_OWHM();
            var disclaimer = Field<Panel>(form, "panelDisclamer");
            bool disclaimerShown = false, shown = false;
            // Visible is ORed in, so a panel that is shown and later hidden still counts as shown.
            disclaimer.VisibleChanged += (s, e) => disclaimerShown |= disclaimer.Visible;
            form.Shown += (s, e) => shown = true;
            form.Show();
            // Pumps messages until Shown fires, for at most 60 seconds, so the start-up handlers
            // run before the checks.
            for (var t = Stopwatch.StartNew(); !shown && t.Elapsed.TotalSeconds < 60; ) Application.DoEvents();
            string title = form.Text;
            var tabs = Field<TabControl>(form, "tabControl1").TabPages.Cast<TabPage>().Select(p => p.Name).ToArray();
            form.Dispose();

            Assert.Matches(@"^Make SFR-OWHM Package - \d+\.\d+\.\d+$", title);
            Assert.Equal(new[] { "tabPageStreamInfo", "tabPageModelRatingTable", "tabPageInFlow", "tabPageDiversion",
                "tabPageSetNetwork", "tabPageGriddedStream" }, tabs);
            Assert.True(disclaimerShown);
            Assert.False(disclaimer.Visible);
        }
    }
}
