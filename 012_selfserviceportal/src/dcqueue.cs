/*
 * FIFO queue over a linked list whose Enqueue, Dequeue and Remove take a per-instance lock.
 * Enqueue wakes consumers through two shared events in global_data.
 */
using System;
using System.Collections.Generic;

namespace selfserviceportal
{
    class dcqueue<T>
    {
        private LinkedList<T> list = new LinkedList<T>();
        private object writeLock = new Object();

        public void Enqueue(T t)
        {
            lock (writeLock)
            {
                list.AddLast(t);
            }
            // The events are set only when queuenotify is not signaled at this zero-timeout check,
            // so enqueues made while it stays signaled set nothing more.
            if (!global_data.queuenotify.WaitOne(0))
            {
                global_data.mainthreadnotify.Set();
                global_data.queuenotify.Set();
            }
        }

     
        public T Dequeue()
        {
            T result;
            lock (writeLock)
            {
                // On an empty queue First is null, so this throws; check Count first.
                result = list.First.Value;
                list.RemoveFirst();
            }
            return result;
        }

        public T Peek()
        {
            return list.First.Value;
        }

        public bool Remove(T t)
        {
            lock (writeLock)
            {
                return list.Remove(t);
            }
        }

        public bool isFound(T t)
        {
            if (list.Find(t) == null)
            {
                return false;
            }
            return true;
        }

        public int Count
        {
            get
            {
                return list.Count;
            }
        }
    }
}
