/*
 * Checks that GameClassDef gives each class id its position in insertion order and that Add
 * rejects a repeated id without changing Count.
 */
using System;
using EmulatorFrontend;
using Xunit;

namespace EmulatorFrontend.Tests
{
    public class GameClassDefTests
    {
        [Fact]
        public void GetIndexFindsPositionsAndAddRefusesDuplicateIds()
        {
            GameClassDef classes = new GameClassDef();
            classes.Add(-1, "常玩游戏");
            classes.Add(3, "动作");

            int index = 7;
            Assert.True(classes.GetIndex(3, ref index));
            Assert.Equal(1, index);
            Assert.True(classes.GetIndex(-1, ref index));
            Assert.Equal(0, index);

            // Id 5 was never added, so GetIndex returns false and index keeps the 0 set by the
            // previous lookup.
            Assert.False(classes.GetIndex(5, ref index));
            Assert.Equal(0, index);

            Assert.Throws<ArgumentException>(() => classes.Add(3, "又一个"));
            Assert.Equal(2, classes.Count);
        }
    }
}
