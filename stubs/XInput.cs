// Stand-in for the XInput pad plugin (XInputDotNetPure) and the four pads behind it: a plain
// device stand-in. The host (example/, tests) plugs the pads in or out and sets their buttons and
// left stick through StandIn.Pads; GamePad.GetState reads them.
using System;
using XInputDotNetPure;

namespace XInputDotNetPure
{
    public enum PlayerIndex { One, Two, Three, Four }

    // Released comes first, so that a default state reads every button as up.
    public enum ButtonState { Released, Pressed }

    public struct GamePadButtons
    {
        public ButtonState A, B, X, Y, Back;
    }

    public struct GamePadThumbSticks
    {
        public StickValue Left;

        public struct StickValue
        {
            public float X, Y;
        }
    }

    public struct GamePadState
    {
        public bool IsConnected;
        public GamePadButtons Buttons;
        public GamePadThumbSticks ThumbSticks;
    }

    public static class GamePad
    {
        /// <summary>
        /// An unplugged pad reads as not connected, all buttons up and the stick centred.
        /// </summary>
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            GamePadState state = StandIn.Pads.pads[(int)playerIndex];
            return state.IsConnected ? state : default;
        }
    }
}

namespace StandIn
{
    /// <summary>
    /// The pads' side, for the host: slots 0..3 as PlayerIndex counts them.
    /// </summary>
    public static class Pads
    {
        internal static readonly GamePadState[] pads = new GamePadState[4];

        public static void Reset()
        {
            Array.Clear(pads);
        }

        /// <summary>
        /// A pad plugged in or out starts with every button up and its stick centred.
        /// </summary>
        public static void Plug(int slot, bool connected)
        {
            pads[slot] = new GamePadState { IsConnected = connected };
        }

        public static void Press(int slot, string button, bool down)
        {
            ButtonState state = down ? ButtonState.Pressed : ButtonState.Released;
            switch (button)
            {
                case "A": pads[slot].Buttons.A = state; break;
                case "B": pads[slot].Buttons.B = state; break;
                case "X": pads[slot].Buttons.X = state; break;
                case "Y": pads[slot].Buttons.Y = state; break;
                case "Back": pads[slot].Buttons.Back = state; break;
                default: throw new ArgumentException("no button " + button);
            }
        }

        public static void Stick(int slot, float x, float y)
        {
            pads[slot].ThumbSticks.Left.X = x;
            pads[slot].ThumbSticks.Left.Y = y;
        }
    }
}
