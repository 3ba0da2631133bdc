/*
 * Reassembles frames of the form A5 A5, type, length, body, BE EF from a byte stream whose frames
 * may arrive split or joined across calls. socket_msg_pre_parse copies incoming bytes into the
 * 1024-byte ring held in sock_cache. It then runs socket_msg_parse, which moves one step per call
 * through header, type, length and end. A complete frame has its body copied into recv_msg.data
 * and is passed to DataRecv. A bad length or end marker drops one byte and restarts the header
 * search. The same recv_msg object serves every frame, so a handler must copy anything it keeps.
 */
using System;

namespace PelteLin
{
    public class UnPack
    {
        private const byte SOCKET_MSG_HEAD_0 = 0xA5;
        private const byte SOCKET_MSG_HEAD_1 = 0xA5;
        private const byte SOCKET_MSG_END_0 = 0xBE;
        private const byte SOCKET_MSG_END_1 = 0xEF;
        private const byte SOCKET_MSG_HEAD_SIZE = 2;
        private const byte SOCKET_MSG_TYPE_SIZE = 1;
        private const byte SOCKET_MSG_LEN_SIZE = 1;
        private const byte SOCKET_MSG_END_SIZE = 2;
        private const byte DATA_FORMAT_SIZE = 3;
        private const byte SOCKET_MSG_FORMAT_SIZE = 6;
        private const int SOCKET_MSG_HEAD = 0xA5A5;
        private const int SOCKET_MSG_END = 0xBEEF;
        private const int SOCKET_MSG_CACHE_SIZE = 1024;
        private const int SOCKET_MSG_DATA_SIZE = 128;

        public socket_cache sock_cache;
        public DelDataRecv DataRecv;

        /// <summary>
        /// The cache starts empty and searching for a header. recv_msg.data holds 134 bytes, which
        /// fits the largest accepted body of 128.
        /// </summary>
        public UnPack()
        {
            sock_cache = new socket_cache();
            sock_cache.front = 0;
            sock_cache.rear = 0;
            sock_cache.current = 0;
            sock_cache.len = 0;
            sock_cache.tag = 0;
            sock_cache.strategy = SearchStrategy.SEARCH_HEAD;
            sock_cache.queue = new byte[SOCKET_MSG_CACHE_SIZE];
            sock_cache.recv_msg = new socket_msg();
            sock_cache.recv_msg.len = 0;
            sock_cache.recv_msg.type = 0;
            sock_cache.recv_msg.data = new byte[SOCKET_MSG_DATA_SIZE+SOCKET_MSG_FORMAT_SIZE];
        }

        /// <summary>
        /// Stores up to the free space and returns how many bytes were stored, so 100 bytes offered
        /// with 1000 held stores 24. A full ring, where front equals rear with tag set, stores
        /// none. Setting tag records that front equal to rear now means full rather than empty.
        /// </summary>
        private int socket_msg_cpy_in(socket_cache cache, Byte[]buf, int start_index, int len)
        {
            if (cache.tag == 1 && cache.front == cache.rear)
            {
                return 0;
            }
          int free_space = SOCKET_MSG_CACHE_SIZE - cache.len;
            int real_cpy_len = len > free_space ? free_space : len;
            for (int j = 0; j < real_cpy_len; j++)
            {
                cache.queue[cache.rear] = buf[start_index + j];
                cache.rear = (cache.rear + 1) % SOCKET_MSG_CACHE_SIZE;
                cache.len++;
                cache.tag = 1;
            }
            return real_cpy_len;
        }

        /// <summary>
        /// Copies len bytes from start_index, wrapping at the end of the ring, without consuming
        /// them, so front, rear and len stay unchanged. A start outside the stored span, or an
        /// empty ring, returns 0.
        /// </summary>
        private int socket_msg_cpy_out(socket_cache cache, Byte[] buf, int start_index, int len)
        {
            if (cache == null || cache.queue == null || buf == null || len == 0)
            {
                return 0;
            }
            if (cache.front == cache.rear && cache.tag == 0)
            {
                return 0;
            }
            if (cache.rear > cache.front)
            {
                //拷贝越界
                if (start_index < cache.front || start_index > cache.rear)
                {
                    return 0;
                }
            }
            else
            {
                //拷贝越界
                if (start_index > cache.rear && start_index < cache.front)
                {
                    return 0;
                }
            }

            int real_cpy_index = start_index;
            for (int j = 0; j < len; j++)
            {
                buf[j] = cache.queue[real_cpy_index];
                real_cpy_index = (real_cpy_index + 1) % SOCKET_MSG_CACHE_SIZE;
            }
            return len;
        }

        /// <summary>
        /// Returns SEARCH_DATA_OK whenever a step was taken, even if no frame completed. Returns a
        /// *_LEN_LESS result when too few bytes are buffered, which stops socket_msg_pre_parse
        /// until more arrive. front marks the oldest kept byte, current is the parse cursor, and
        /// len counts bytes from front to rear.
        /// </summary>
        private SearchRusult socket_msg_parse(socket_cache cache)
        {
            //缓冲区空
            if (cache.front == cache.rear && cache.tag == 0)
            {
                return SearchRusult.SEARCH_DATA_EMPTY;
            }
            int data_valid_len;
            // Counts the bytes from current to rear. When current has wrapped behind front, rear
            // lies ahead of it in the same pass: front 1000, current 4 and rear 20 give 16.
            if (cache.current >= cache.front)
            {
                data_valid_len = cache.len - (cache.current - cache.front);
            }
            else
            {
                data_valid_len = cache.rear - cache.current;
            }

            int index_cur, index_next;
            switch (cache.strategy)
            {
                case SearchStrategy.SEARCH_HEAD:
                    if (data_valid_len < SOCKET_MSG_HEAD_SIZE)
                    {
                        return SearchRusult.SEARCH_HEAD_LEN_LESS;
                    }
                    int  i;
                    bool head_find=false;
                    // Each byte that doesn't start A5 A5 is discarded by moving front past it. The
                    // last byte is never dropped here, so a header split across calls can still
                    // match.
                    for (i = 0; i < data_valid_len - 1; i++)
                    {
                        index_cur = cache.current;
                        index_next = (cache.current + 1) % SOCKET_MSG_CACHE_SIZE;
                        if (cache.queue[index_cur] == SOCKET_MSG_HEAD_0 &&
                            cache.queue[index_next] == SOCKET_MSG_HEAD_1)
                        {
                            head_find = true;
                            break;
                        }
                        cache.current = index_next;
                        cache.front = cache.current;
                        cache.len--;
                        cache.tag = 0;
                    }

                    if (head_find)
                    {
                        cache.current = (cache.current + SOCKET_MSG_HEAD_SIZE) % SOCKET_MSG_CACHE_SIZE;
                        cache.strategy = SearchStrategy.SEARCH_TYPE;
                    }
                    else
                    {
                        cache.strategy = SearchStrategy.SEARCH_HEAD;
                    }
                    break;

                case SearchStrategy.SEARCH_TYPE:
                    if (data_valid_len < SOCKET_MSG_TYPE_SIZE)
                    {
                        return SearchRusult.SEARCH_TYPE_LEN_LESS;
                    }
                    cache.recv_msg.type = cache.queue[cache.current];

                    cache.current = (cache.current + SOCKET_MSG_TYPE_SIZE) % SOCKET_MSG_CACHE_SIZE;
                    cache.strategy = SearchStrategy.SEARCH_LEN;
                    break;

                case SearchStrategy.SEARCH_LEN:
                    if (data_valid_len < SOCKET_MSG_LEN_SIZE)
                    {
                        return SearchRusult.SEARCH_LENGH_LEN_LESS;
                    }
                    //长度合法性检测
                    if (cache.queue[cache.current] > SOCKET_MSG_DATA_SIZE)
                    {
                        cache.current = (cache.current >= SOCKET_MSG_HEAD_SIZE) ?
                                        (cache.current - SOCKET_MSG_HEAD_SIZE) :
                                        (SOCKET_MSG_CACHE_SIZE + cache.current - SOCKET_MSG_HEAD_SIZE);
                        cache.front = cache.current;
                        cache.len--;
                        cache.tag = 0;
                        cache.strategy = SearchStrategy.SEARCH_HEAD;
                    }
                    else
                    {
                        cache.recv_msg.len = cache.queue[cache.current];
                        cache.current = (cache.current + SOCKET_MSG_LEN_SIZE) % SOCKET_MSG_CACHE_SIZE;
                        cache.strategy = SearchStrategy.SEARCH_END;
                    }

                    break;

                case SearchStrategy.SEARCH_END:
                    if (data_valid_len < cache.recv_msg.len + SOCKET_MSG_END_SIZE)
                    {
                        return SearchRusult.SEARCH_END_LEN_LESS;
                    }
                    index_cur = (cache.current + cache.recv_msg.len) % SOCKET_MSG_CACHE_SIZE;
                    index_next = (cache.current + cache.recv_msg.len + 1) % SOCKET_MSG_CACHE_SIZE;
                    if (cache.queue[index_cur] == SOCKET_MSG_END_0 && cache.queue[index_next] == SOCKET_MSG_END_1)
                    {
                        // 复制到消息对象的数据区
                        socket_msg_cpy_out(cache, cache.recv_msg.data, cache.current, cache.recv_msg.len);
                        if (DataRecv != null)
                        {
                            DataRecv(cache.recv_msg);
                        }
                        cache.current = (index_next + 1) % SOCKET_MSG_CACHE_SIZE;
                        cache.front = cache.current;
                        // Frees the frame in one move: the body plus six format bytes, so a 4-byte
                        // body frees 10.
                        cache.len -= cache.recv_msg.len + SOCKET_MSG_FORMAT_SIZE;
                        cache.tag = 0;
                    }
                    else
                    {
                        //尾标错误，移位一个字节，并marker同步到消息头标开始处
                        cache.current = (cache.current >= SOCKET_MSG_HEAD_SIZE + SOCKET_MSG_TYPE_SIZE) ?
                            (cache.current - (SOCKET_MSG_HEAD_SIZE + SOCKET_MSG_TYPE_SIZE)) :
                            (SOCKET_MSG_CACHE_SIZE + cache.current - (SOCKET_MSG_HEAD_SIZE + SOCKET_MSG_TYPE_SIZE));
                        cache.front = cache.current;
                        cache.len--;
                        cache.tag = 0;
                    }
                    cache.strategy = SearchStrategy.SEARCH_HEAD;
                    break;
            }
            return SearchRusult.SEARCH_DATA_OK;
        }

        public delegate void DelDataRecv(socket_msg msg);

        /// <summary>
        /// Entry point for received data, normally called with sock_cache. Parsing runs until the
        /// ring is empty or a step needs more bytes. If the ring fills before buf is used up,
        /// parsing frees space and the loop copies the rest from where it stopped.
        /// </summary>
        public void socket_msg_pre_parse(socket_cache cache, Byte[] buf, int len)
        {
            int real_cpy_len = 0;
            int start_index = 0;
            while (true)
                {
                    //应用层数据拷贝到socket缓冲区
                    real_cpy_len = socket_msg_cpy_in(cache, buf, start_index, len);
                    while (cache.front != cache.rear || cache.tag != 0)
                        {
                            if (socket_msg_parse(cache) != SearchRusult.SEARCH_DATA_OK)
                            {
                                break;
                            }
                    }
                    //应用层数据拷贝完毕
                    if (real_cpy_len == len)
                        return;
                    start_index += real_cpy_len;
                    len -= real_cpy_len;
                }
        }
    }
}
