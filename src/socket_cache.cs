/*
 * Plain state holders: socket_msg holds one frame's type, body length and body bytes, and
 * socket_cache holds UnPack's ring buffer, its indexes and the parse state.
 */
using System;

namespace PelteLin
{
    public class socket_msg
    {
        public byte[] data;
        public int len;
        public byte type;

        public socket_msg()
        {
        }
    }

    public class socket_cache
    {
        public Byte[] queue;
        public int front;
        public int rear;
        public int current;
        public int len;
        public int tag;
        public SearchStrategy strategy;
        public socket_msg recv_msg;

        public socket_cache()
        {
        }
    }
}
