// Stand-in for the Unity engine's Input (one pointer that is both mouse button 0 and touch 0, or the right mouse button alone, and keys), set by the host:
// Down, Up, Began and Ended are seen for exactly one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static bool held;
        private static bool down;
        private static bool up;
        private static Vector2 pointer;
        private static bool touching;
        private static bool right;
        private static Touch touch;
        private static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition
        {
            get { return new Vector3(pointer.x, pointer.y, 0f); }
        }

        public static bool touchSupported
        {
            // A right-button press comes from a mouse, so the device reads the mouse then.
            get { return !right; }
        }

        public static int touchCount
        {
            get { return touching ? 1 : 0; }
        }

        public static Touch[] touches
        {
            get { return touching ? new[] { touch } : new Touch[0]; }
        }

        public static Touch GetTouch(int index)
        {
            if (!touching || index != 0)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return touch;
        }

        public static bool GetMouseButton(int button)
        {
            return button == (right ? 1 : 0) && held;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && up;
        }

        public static bool GetKey(KeyCode key)
        {
            return keysHeld.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return keysUp.Contains(key);
        }

        // Host: put the finger (or the mouse button) down at a screen point, or move it there if it is already down.
        public static void Press(Vector2 screen, int button = 0)
        {
            right = button == 1;
            if (right)
            {
                held = true;
                pointer = screen;
                touching = false;
                return;
            }
            down |= !held;
            held = true;
            pointer = screen;
            TouchPhase phase = touching && touch.phase != TouchPhase.Began && touch.phase != TouchPhase.Ended ? TouchPhase.Moved : TouchPhase.Began;
            touch = new Touch { fingerId = 0, position = screen, phase = phase, pressure = 1f, maximumPossiblePressure = 1f };
            touching = true;
        }

        // Host: lift the finger (or the mouse button).
        public static void Release()
        {
            if (!held)
            {
                return;
            }
            held = false;
            up = !right;
            right = false;
            touch.phase = TouchPhase.Ended;
        }

        // Host: the key goes down for one frame and comes up the frame after.
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
            keysHeld.Add(key);
        }

        internal static void EndFrame()
        {
            down = false;
            up = false;
            if (touching)
            {
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    touching = false;
                }
                else
                {
                    touch.phase = TouchPhase.Stationary;
                }
            }
            keysUp.Clear();
            foreach (KeyCode key in keysDown)
            {
                keysHeld.Remove(key);
                keysUp.Add(key);
            }
            keysDown.Clear();
        }

        internal static void Reset()
        {
            held = down = up = touching = right = false;
            pointer = Vector2.zero;
            touch = new Touch();
            keysHeld.Clear();
            keysDown.Clear();
            keysUp.Clear();
        }
    }
}
