// Stand-in for the PlayStation Mobile SDK: input comes from the input script (see SystemEvents).
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Environment;

namespace Sce.PlayStation.Core.Input
{
    [Flags]
    public enum GamePadButtons
    {
        Left = 1 << 0,
        Up = 1 << 1,
        Right = 1 << 2,
        Down = 1 << 3,
        Square = 1 << 4,
        Cross = 1 << 5,
        Circle = 1 << 6,
        Triangle = 1 << 7,
        L = 1 << 8,
        R = 1 << 9,
        Start = 1 << 10,
        Select = 1 << 11,
        Enter = 1 << 12,
        Back = 1 << 13,
    }

    public struct GamePadData
    {
        public GamePadButtons Buttons;
        public float AnalogLeftX;
        public float AnalogLeftY;
        public float AnalogRightX;
    }

    public static class GamePad
    {
        public static GamePadData GetData(int deviceIndex)
        {
            // deviceIndex is ignored: the pad state is the input script's current frame, not a
            // device read.
            return InputScript.Current.Pad;
        }
    }

    public enum TouchStatus { None, Down, Up, Move, Canceled, On }

    public struct TouchData
    {
        public int ID;
        public TouchStatus Status;
        public float X;
        public float Y;
    }

    public static class Touch
    {
        public static List<TouchData> GetData(int deviceIndex)
        {
            return new List<TouchData>(InputScript.Current.Touches);
        }
    }
}
