/*
 * Mirrors the Win32 POINT and RECT layouts as int fields, with RECT helpers that resize by moving
 * the right or bottom edge and that move the rectangle while keeping its size.
 */
using System;

namespace Veldadex.Utils.Windows.Native {
    public static class Windef {
        [Serializable]
        public struct POINT {
            public int x;
            public int y;
        }
        [Serializable]
        public struct RECT {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public int Width {
                get => right - left;
                set => right = left + value;
            }

            public int Height {
                get => bottom - top;
                set => bottom = top + value;
            }
            /// <summary>
            /// Shifts right by the same amount as left; e.g. left 10 and right 110, then
            /// SetPosLeft(50), gives left 50 and right 150, keeping width 100.
            /// </summary>
            public void SetPosLeft(int left) {
                right += left - this.left;
                this.left = left;
            }
            public void SetPosTop(int top) {
                bottom += top - this.top;
                this.top = top;
            }
            public void SetPosLeftTop(int left, int top) {
                this.SetPosLeft(left);
                this.SetPosTop(top);
            }
        }
    }
}
