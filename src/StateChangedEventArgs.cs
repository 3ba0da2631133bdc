/*
 * Event data carrying an IP address string and a boolean state, both read-only after construction.
 */
using System;

namespace PelteLin
{
    public class StateChangedEventArgs : EventArgs
    {
        public readonly string ip;
        public readonly bool state;
        public StateChangedEventArgs(string Ip, bool State)
        {
            ip = Ip;
            state = State;
        }
    }
}
