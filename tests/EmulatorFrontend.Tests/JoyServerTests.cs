/*
 * Checks that JoyServer.String2JoystickCode turns button names into codes, and that
 * JoystickPressedKeyClass matches a comma list of names against the codes currently held.
 */
using System.Collections.Generic;
using EmulatorFrontend;
using Xunit;

namespace EmulatorFrontend.Tests
{
    public class JoyServerTests
    {
        [Fact]
        public void InputNamesGiveCodesAndCloseGameKeysFollowTheComboRule()
        {
            List<int> codes = new List<int>();
            // The four directions and B1 to B32 must each give a distinct code other than 1,
            // because 1 is what unknown names return.
            foreach (string name in new[] { "UP", "DOWN", "LEFT", "RIGHT", "B1", "B2", "B32" })
            {
                int code = JoyServer.String2JoystickCode(name);
                Assert.NotEqual(1, code);
                Assert.DoesNotContain(code, codes);
                codes.Add(code);
            }
            // Surrounding spaces and lower case are ignored, so " b7 " gives the same code as
            // "B7".
            Assert.Equal(JoyServer.String2JoystickCode("B7"), JoyServer.String2JoystickCode(" b7 "));
            Assert.Equal(1, JoyServer.String2JoystickCode("B33"));
            Assert.Equal(1, JoyServer.String2JoystickCode("START"));

            int b7 = JoyServer.String2JoystickCode("B7");
            int b8 = JoyServer.String2JoystickCode("B8");
            List<int> both = new List<int> { b7, b8 };
            List<int> one = new List<int> { b8 };

            // With the flag true, every listed key must be held. With false, any one listed key is
            // enough. An empty list never counts as pressed.
            JoystickPressedKeyClass combo = new JoystickPressedKeyClass("B7,B8", true);
            Assert.True(combo.IsPressed(both));
            Assert.False(combo.IsPressed(one));

            JoystickPressedKeyClass single = new JoystickPressedKeyClass("B7,B8", false);
            Assert.True(single.IsPressed(one));
            Assert.False(single.IsPressed(new List<int>()));

            Assert.False(new JoystickPressedKeyClass("", true).IsPressed(both));
            Assert.False(new JoystickPressedKeyClass("", false).IsPressed(both));
        }
    }
}
