/*
 * Holds one shared notifier that passes pushed messages on to at most one registered callback of
 * each kind. Callers reach it through MessageCenter, register a handler with one of the two
 * registration methods, and later call the matching PushMessageInCenter overload. A push made
 * before registration, or after null is registered, is dropped without error. Each registration
 * replaces the previous handler instead of adding to a list.
 */
using System.Collections.Generic;

namespace PDLayer.LibManage.FileOperation
{
    /// <summary>
    /// 要先添加PDLayer.Common.dll的引用否则消息中心无法使用
    /// </summary>
    public class UpdateNotificationCenter
    {
        /// <summary>
        /// Created lazily by MessageCenter and null until that property is first read.
        /// </summary>
        private static UpdateNotificationCenter _messageCenter = null;

        private static object _objLock = new object();

        /// <summary>
        /// Static, so every instance shares it, unlike _updateCallBackEx, which belongs to one
        /// instance.
        /// </summary>
        private static UpdateCallBack _updateCallBack = null;

        private UpdateCallBackEx _updateCallBackEx = null;

        public static UpdateNotificationCenter MessageCenter
        {
            get
            {
                // Once the instance exists this path skips the lock; on first access the lock and
                // the ?? below ensure that two racing threads still end up with a single instance.
                if (_messageCenter != null)
                {
                    return _messageCenter;
                }

                lock (_objLock)
                {
                    _messageCenter = _messageCenter ?? new UpdateNotificationCenter();
                    return _messageCenter;
                }
            }
        }

        /// <summary>
        /// 注册观察者
        /// </summary>
        /// <param name="observer"></param>
        public void RegistedObserversFromMessageCenter(UpdateCallBack observer)
        {
            // Overwrites any earlier handler, so only the most recently registered observer
            // receives messages.
            _updateCallBack = observer;
        }

        /// <summary>
        /// 新建库
        /// </summary>
        /// <param name="observer"></param>
        public void RegistedObservers(UpdateCallBackEx observer)
        {
            _updateCallBackEx = observer;
        }

        /// <summary>
        /// 推送消息到消息中心
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="sender"></param>
        public void PushMessageInCenter(object sender, UpdateMessage Message)
        {
            if (_updateCallBack == null)
            {
                return;
            }

            // The handler runs synchronously on the caller's thread, so any exception it throws
            // propagates back to the code that pushed the message.
            _updateCallBack(sender, Message);
        }

        public void PushMessageInCenter(object sender)
        {
            if (_updateCallBackEx != null)
            {
                _updateCallBackEx(sender);
            }
        }
    }

    /// <summary>
    /// 改变控制器推送消息
    /// </summary>
    public class ChangeControllerMessage : UpdateMessage
    {
        /// <summary>
        /// 启用或禁用
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public LibraryType TypeInfo { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public List<ChangeFile> FileList { get; set; }
    }

    /// <summary>
    /// 文件列表(改变控制器用)
    /// </summary>
    public class ChangeFile
    {
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 文件标记
        /// 对象
        /// </summary>
        public object FileTag { get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        public ChangActionType ActionType { get; set; }
    }
}
