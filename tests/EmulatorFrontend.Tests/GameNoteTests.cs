/*
 * Shows that GameNote.Clone carries ExitMode into the copy while the copy's play count starts
 * again at zero.
 */
using EmulatorFrontend;
using Xunit;

namespace EmulatorFrontend.Tests
{
    public class GameNoteTests
    {
        [Fact]
        public void CloneKeepsTheExitMode()
        {
            GameNote note = new GameNote { Rom = "sf2", ExitMode = "kill", PlayTimes = 5 };
            GameNote copy = note.Clone();
            Assert.Equal("kill", copy.ExitMode);
            Assert.Equal(0, copy.PlayTimes);
        }
    }
}
