/*
 * Runs the settings window and the saved window position through Program and checks what reaches
 * storage. The first test saves settings, then lets an Application.Idle handler read and change
 * the window that /CONFIG opens and click OK. It then tries Close on a window it builds itself.
 * The second test saves coordinates and reads them back.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace eDocPluginXML.Tests
{
    public class ConfigTests
    {
        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches child controls at any depth. Indexing [0] throws when no control has the
            // name, so a renamed control fails the test here.
            return (T)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void SettingsWindowShowsSavedSettingsOkWritesAndCancelLeaves()
        {
            Run.SaveSettings(UnitInfo.Points, GeneratedCase.XML_TXT);
            int shownUnit = -1;
            bool shownAll = false;
            EventHandler onIdle = null;
            // The handler is declared as null first so that it can unsubscribe itself. Idle fires
            // again and again while the window waits, and the handler must act only once.
            onIdle = delegate
            {
                Application.Idle -= onIdle;
                Form form = Application.OpenForms[0];
                shownUnit = Find<ComboBox>(form, "cbUnit").SelectedIndex;
                shownAll = Find<RadioButton>(form, "rbAll").Checked;
                Find<ComboBox>(form, "cbUnit").SelectedIndex = (int)UnitInfo.Inch;
                Find<RadioButton>(form, "rbTxt").Checked = true;
                Find<Button>(form, "btOK").PerformClick();
            };
            Application.Idle += onIdle;

            // The Idle handler runs inside this call, so the values it captured are set by the
            // time the asserts below read them.
            Run.Main("/LANG=en", "/CONFIG");

            Assert.Equal((int)UnitInfo.Points, shownUnit);
            Assert.True(shownAll);
            // A fresh RegSettings reads the stored values, not the shared Program.regSettings, so
            // this shows that OK wrote the changes.
            RegSettings saved = new RegSettings();
            saved.Read();
            Assert.Equal(UnitInfo.Inch, saved.unitInfo);
            Assert.Equal(GeneratedCase.TXT, saved.generatedCase);

            // The single-instance guard lets only one /CONFIG run a process, so Cancel is tried
            // on the window itself.
            Program.regSettings.Read();
            using (eDocPluginXMLConfig form = new eDocPluginXMLConfig())
            {
                form.Show();
                Find<ComboBox>(form, "cbUnit").SelectedIndex = (int)UnitInfo.MM;
                Find<RadioButton>(form, "rbXML").Checked = true;
                Find<Button>(form, "btClose").PerformClick();
            }
            saved.Read();
            Assert.Equal(UnitInfo.Inch, saved.unitInfo);
            Assert.Equal(GeneratedCase.TXT, saved.generatedCase);
        }

        [Fact]
        public void WindowPositionComesBackAndNegativeAsZero()
        {
            int left = 0;
            int top = 0;
            Program.SaveRegCoords("Test", 120, 45);
            Program.GetRegCoords("Test", ref left, ref top);
            Assert.Equal(120, left);
            Assert.Equal(45, top);

            Program.SaveRegCoords("Test", -30, -5);
            // left and top still hold 120 and 45 from the previous read, so the zeros can only
            // come from GetRegCoords turning the stored negatives into 0.
            Program.GetRegCoords("Test", ref left, ref top);
            Assert.Equal(0, left);
            Assert.Equal(0, top);
        }
    }
}
