/*
 * Empties a ConcurrentQueue by dequeuing until TryDequeue fails, discarding each item.
 */
using System.Collections.Concurrent;

namespace SyleRa {
  internal static class ConcurrentQueueExtensions {
    public static void Clear<T>(this ConcurrentQueue<T> queue) {
      T item;

      while(queue.TryDequeue(out item)) {
        // NO-OP
      }
    }
  }
}
