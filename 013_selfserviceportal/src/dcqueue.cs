/*
 * Generic first-in, first-out queue over a linked list, whose enqueue, dequeue and remove run
 * under one shared lock, and whose Enqueue wakes waiting threads through two shared events in
 * global_data.
 */
using System.Collections.Generic;

namespace selfserviceportal
{
    class dcqueue<T>
    {
        private LinkedList<T> list = new LinkedList<T>();
        object writeLock = new object();

        public void Enqueue(T t)
        {
            lock (writeLock) 
            { 
                list.AddLast(t); 
            }

            // WaitOne(0) tests the event without blocking; both events are set only when
            // queuenotify was not already signaled.
            if (!global_data.queuenotify.WaitOne(0))
            {
                global_data.mainthreadnotify.Set();
                global_data.queuenotify.Set();
            }
        }

        public T Dequeue()
        {
            T t;

            lock (writeLock) 
            { 
                // Callers must check Count first: on an empty list First is null and this line
                // throws.
                t = list.First.Value;
                list.RemoveFirst(); 
            }

            return t;
        }

        public T Peek()
        {
            T t = list.First.Value;
            return t;
        }

        public bool Remove(T t)
        {
            bool isremoved; 

            lock (writeLock)
            {
                isremoved = list.Remove(t);
            }                       
                
            return isremoved;
        }

        public bool isFound(T t)
        {            
            if(list.Find(t)==null) return false;            
            return true;
        }

        public int Count
        {
            get { return list.Count; }
        }


    }
}
