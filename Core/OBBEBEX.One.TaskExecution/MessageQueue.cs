using System.Collections.Generic;
using System;
using OBBEBEX.One.TaskExecution.Utilities;

namespace OBBEBEX.One.TaskExecution
{
  /// <summary>
  /// Each message is held twice: in a priority queue for ordering and in a Guid table for lookup.
  /// Every removal must update both.
  /// </summary>
  internal class MessageQueue<T> where T: class
  {
    private PrioritizedQueue<T> _msgQueue;
    private Dictionary<Guid, T> _msgTable;
    private bool _isBlocked;

    ///
    /// Constructor
    ///
    internal MessageQueue()
    {
      _msgQueue = new PrioritizedQueue<T>();
      _msgTable = new Dictionary<Guid, T>();
    }

    ///
    /// Message queue length
    ///
    public int Count { get { return _msgQueue.Count; } }

    ///
    /// Number of messages in queue
    ///
    public int NumberOfPendingMessages { get { return _msgTable.Count; } }

    ///
    /// Check whether there are messages in the queue
    ///
    public bool HasPendingMessages { get { return _msgTable.Count > 0; } }

    ///
    /// Check if a specific message is pending
    ///
    ///
    public bool MessageIsPending(Guid msgId)
    {
      return _msgTable.ContainsKey(msgId);
    }

    ///
    /// Check if a specific message is pending
    ///
    ///
    public bool HasMessage(Guid msgId)
    {
      return _msgTable.ContainsKey(msgId);
    }

    ///
    /// Get a message from the queue
    ///
    ///
    public T GetMessage(Guid msgId)
    {
      if (_msgTable.ContainsKey(msgId))
        return _msgTable[msgId];
      return null;
    }

    ///
    /// Blocks waiting on messages
    ///
    public void Block() { _isBlocked = true; }

    ///
    /// Unblocks to allow waiting to continue
    ///
    public void Unblock() { _isBlocked = false; }


    ///
    /// Add a new message
    ///
    ///
    public void AddMessage(int priority, Guid messageId, T message)
    {
      _msgQueue.Add(priority, message);
      // A reused messageId overwrites the table entry, but the queue keeps the earlier message
      // too. Count and NumberOfPendingMessages can then differ.
      _msgTable[messageId] = message;
    }

    ///
    /// Look at the head message without popping anything off
    ///
    ///
    public T Peek()
    {
      try
      {
        return _msgQueue.Peek();
      }
      catch (Exception)
      {
      }
      return default(T);
    }


    ///
    /// Pop the head message off the queue
    ///
    public T Dequeue()
    {
      try
      {
        T msg = _msgQueue.Dequeue();
        // The queue returns only the item, so the table entry is found by reference. If one
        // instance sits under two Guids, only the first one found is removed.
        foreach (var entry in _msgTable)
        {
          if (ReferenceEquals(entry.Value, msg))
          {
            _msgTable.Remove(entry.Key);
            // The dictionary was just modified, so breaking here keeps enumeration from
            // continuing.
            break;
          }
        }
        return msg;
      }
      catch (Exception)
      {
      }
      return default(T);
    }

    ///
    /// Remove a message from the queue
    ///
    ///
    internal void Remove(Guid jobId)
    {
      T msg;
      if (_msgTable.TryGetValue(jobId, out msg))
      {
        _msgTable.Remove(jobId);
        foreach (var ent in _msgQueue.Items)
        {
          // List.Remove deletes only the first equal item. The break is required because the
          // SortedList may have just been modified during enumeration.
          if (ent.Value.Remove(msg))
          {
            if (ent.Value.Count == 0)
              _msgQueue.Items.Remove(ent.Key);
            break;
          }
        }
      }
    }

    ///
    /// Remove all messages from the queue
    ///
    ///
    internal void Clear()
    {
      _msgQueue.Clear();
      _msgTable.Clear();
    }

    ///
    /// Copy job queue to allow state display
    ///
    ///
    public void CopyTo(List<T> list)
    {
      var items = _msgQueue.Items;

      // Keys ascend, so the list comes out lowest priority first, which is the reverse of Dequeue
      // order.
      for (int i = 0; i < items.Count; ++i)
      {
        var ent = items.Values[i];
        foreach (var job in ent)
        {
          list.Add(job);
        }
      }
    }
  }
}
