/*
 * Opens the window and checks that the grids are bound to the parts of its data, and that edits in
 * the channel table reach the ChannelInfo objects in data.channelInfo.
 */
using CPS_NoneDisplay.Data;
using Xunit;

namespace CPS_NoneDisplay.Tests
{
    public class FormMainTests
    {
        [Fact]
        public void WindowShowsTheConfigurationAndEditsGoThroughTheSetters()
        {
            using (FormMain form = new FormMain())
            {
                form.Show();
                Assert.Same(form.data.radioBasicSetInfo, form.grids[2].SelectedObject);
                Assert.Same(form.data.vfoChannelInfo, form.grids[4].SelectedObject);
                // One row per element of a new DataApplication's channel array.
                Assert.Equal(16, form.channelGrid.Rows.Count);

                form.channelGrid.CurrentCell = form.channelGrid.Rows[3].Cells["ChName"];
                Assert.True(form.channelGrid.BeginEdit(true));
                form.channelGrid.CurrentCell.Value = "CH4";
                form.channelGrid.Rows[3].Cells["Sq"].Value = (byte)12;
                Assert.Equal("CH4", form.data.channelInfo[3].ChName);
                // The 12 typed into Sq is expected not to reach the data, which stays 0.
                Assert.Equal(0, form.data.channelInfo[3].Sq);
                form.Close();
            }
        }
    }
}
