/*
 * A shared producer/consumer queue for workflow items. Producers call AddToQueue, which validates
 * each item and appends it to a blocking, first-in-first-out collection. One consumer thread runs
 * MonitorForWork, which blocks until an item arrives and then raises ItemStatusChangedEvent for it
 * on that thread. CompleteAdding closes the queue: later adds are dropped, and MonitorForWork
 * returns once the items already queued have been taken. One cancellation token is shared by the
 * add and take calls, and when it is cancelled the monitor loop closes the queue instead of
 * returning directly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections.Concurrent;
using System.Threading;
using log4net;

/// This is shared, multithreaded producer/consumer queue in which we add Work Flow Items (files folders, etc.)
/// to be processed and sent (uploaded) to the appropriate destination.

namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    public class SendToRevQueue
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(SendToRevQueue).Name);

        public event ItemStatusChangedDelegate ItemStatusChangedEvent;

        /// <summary>
        /// Wrapping a ConcurrentQueue keeps items in arrival order, and with no capacity given the
        /// collection is unbounded, so adding never waits for room.
        /// </summary>
        private readonly BlockingCollection<IWorkFlowItem> _workItemsQueue = new BlockingCollection<IWorkFlowItem>(new ConcurrentQueue<IWorkFlowItem>());

        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        private CancellationToken _cancellationToken;

        #region Constructors

        public SendToRevQueue()
        {
            var msg = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            // The token is cached here so that every TryAdd and TryTake observes the same source.
            _cancellationToken = _cancellationTokenSource.Token;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Never throws for a closed queue or an invalid item. Both cases log a warning and return,
        /// so the caller gets no signal that the item was dropped.
        /// </summary>
        public void AddToQueue(IWorkFlowItem workFlowItem)
        {
            var msg = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            try
            {
                // Once CompleteAdding has run, IsAddingCompleted is true and new items are logged
                // and dropped rather than thrown.
                if (!_workItemsQueue.IsAddingCompleted && WorkflowItemIsValid(workFlowItem))
                {
                    // A zero timeout makes the call return at once instead of waiting. If the
                    // token is already cancelled, the call throws OperationCanceledException,
                    // which the catch below logs.
                    _workItemsQueue.TryAdd(workFlowItem, 0, _cancellationToken);
                }
                else
                {
                    msg = "Error: Unable to add item to the queue";
                    _Logger.Warn(msg);
                }
            }
            catch(OperationCanceledException oce)
            {
                msg = "Error: An error occurred when attempting to add this Work Flow Item to the Queue.";
                _Logger.Warn(msg);
                _Logger.Error(oce);
            }

        }

        /// <summary>
        /// After this call AddToQueue drops new items, and MonitorForWork leaves its loop once the
        /// remaining items have been taken.
        /// </summary>
        public void CompleteAdding()
        {
            var msg = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            _workItemsQueue.CompleteAdding();
        }

        /// <summary>
        /// Blocks the calling thread until the queue is closed and empty. Handlers run on this
        /// thread one item at a time, so a slow handler holds back the next item.
        /// </summary>
        public void MonitorForWork()
        {
            var msg = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            // This instance is only an initial value, because TryTake's out parameter replaces it
            // on every call.
            IWorkFlowItem workFlowItem = new FileWorkFlowItem();

            // TryTake waits until an item arrives or adding is completed; the loop ends only after
            // CompleteAdding has been called and every queued item has been taken.
            while (!_workItemsQueue.IsCompleted)
            {
                try
                {
                    if(_cancellationToken.IsCancellationRequested)
                    {
                        msg = "Inside MonitorForWork and cancellation was requested...";
                        _Logger.Info(msg);
                        // Cancellation closes the queue rather than breaking out, so the loop
                        // still runs until IsCompleted turns true.
                        MonitoringCanceled();
                    }
                    else if (_workItemsQueue.TryTake(out workFlowItem, Timeout.Infinite, _cancellationToken))
                    {
                        if(workFlowItem != null)
                        {
                            // Raise an Event through which consumer of this List is updated/notified
                            RaiseItemStatusChanged(new WorkFlowItemEventArgs(workFlowItem));
                        }
                    }
                }
                catch(System.InvalidOperationException ioe)
                {
                    // The exception is logged and swallowed so the monitor loop keeps running.
                    _Logger.Error(ioe);
                }
            }
        }

        #endregion

        #region Private Methods

        #region Raising Events for Work Flow Changes
        /// <summary>
        /// Public even though it sits among the private methods. Copying the delegate to a local
        /// first means a handler removed on another thread between the null check and the call
        /// cannot cause a null dereference.
        /// </summary>
        public void RaiseItemStatusChanged(WorkFlowItemEventArgs args)
        {
            var msg = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            ItemStatusChangedDelegate handler = ItemStatusChangedEvent;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion
        private void MonitoringCanceled()
        {
            var msg = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);
            CompleteAdding();
        }

        /// <summary>
        /// Only FileWorkFlowItem instances are checked, so any other type, and a null item (for
        /// which the is test is false), counts as valid. Both checks always run, so both warnings
        /// can be logged, but error keeps only the last message. For example, a null FileInfo with
        /// a set profile leaves error non-empty and returns false.
        /// </summary>
        private bool WorkflowItemIsValid(IWorkFlowItem workFlowItem)
        {
            var msg = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);
            
            bool isValid = false;

            string error = string.Empty;

            if(workFlowItem is FileWorkFlowItem)
            {
                var itemAsFileWorkFlowItem = (FileWorkFlowItem)workFlowItem;

                if(itemAsFileWorkFlowItem.FileInfo == null)
                {
                    error = "Invalid: The FileWorkFlowItem's FileInfo object is null.";
                    _Logger.Warn(error);
                }

                if (itemAsFileWorkFlowItem.UserConfigProfile == null)
                {
                    error = "Invalid: The FileWorkFlowItem's UserConfigProfile object is null.";
                    _Logger.Warn(error);
                }
            }

            if(string.IsNullOrEmpty(error))
            {
                isValid = true;
            }

            return isValid;
        }

        #endregion
    }
}
