/*
 * Keeps named System.Threading.Timer instances in a dictionary so callers can start, reschedule,
 * query and stop them by a string key. AddTimer first disposes any timer already stored under the
 * key, so each key maps to at most one live timer. ChangeTimer, HasTimer and RemoveTimer each look
 * the key up and act on the stored timer, and the finalizer disposes whatever timers remain.
 * TimerInfo pairs a timer with its callback, schedule and state object, and TimerCallbackInfo
 * pairs a source value with an info value.
 */
namespace Zensania.SOLVETRA.PCS
{
    #region Using Directives

    using Newtonsoft.Json;
    using Microsoft.ApplicationInsights;
    using Microsoft.ApplicationInsights.Channel;
    using Microsoft.ApplicationInsights.DataContracts;
    using Microsoft.ApplicationInsights.Extensibility;
    using System;
    using System.Windows.Forms;
    using System.Threading;
    using System.Collections.Generic;
    using System.Web;
    using System.Drawing.Imaging;
    using CefSharp;
    using CefSharp.WinForms;

    #endregion

    /// <summary>
    ///  Class TimerCallbackInfo
    /// </summary>
    internal class TimerCallbackInfo<T, U>
    {
        /// <summary>
        /// 请求来源
        /// </summary>
        public T Source
        {
            get; private set;
        }

        /// <summary>
        /// 请求数据
        /// </summary>
        public U Info
        {
            get; private set;
        }

        /// <summary>
        /// Both properties have private setters and are set only here, so an instance keeps its
        /// pair for its whole life.
        /// </summary>
        internal TimerCallbackInfo(T src, U info)
        {
            Source = src;
            Info = info;
        }
    }
    /// <summary>
    /// 记录定时器信息
    /// </summary>
    internal class TimerInfo
    {
        private readonly System.Threading.Timer _mTimer;
        private readonly System.Threading.TimerCallback _mCallback;
        private readonly object _mData;
        private int _mPeriod = -1;

        internal System.Threading.Timer WatchTimer { get => _mTimer; }
        /// <summary>
        /// Setting this only updates the stored number and does not reschedule the timer;
        /// ChangeTimer calls Timer.Change separately for that.
        /// </summary>
        internal int Period { set => _mPeriod = value; }
        private int _mDueTime = -1;
        internal int DueTime { set => _mDueTime = value; }

        internal TimerInfo(System.Threading.Timer t, TimerCallback tc, int period, int dueTime, object data)
        {
            _mTimer = t;
            _mCallback = tc;
            _mPeriod = period;
            _mDueTime = dueTime;
            _mData = data;
        }
    }
    /// <summary>
    /// Timer管理类
    /// </summary>
    internal class TimerMgr
    {
        /// <summary>
        /// Keys use the default case-sensitive string comparer, and each stored TimerInfo owns a
        /// timer that is disposed when its entry is removed.
        /// </summary>
        private readonly Dictionary<string, TimerInfo> _mDicTimers;

        internal TimerMgr()
        {
            _mDicTimers = new Dictionary<string, TimerInfo>();
        }

        ~TimerMgr()
        {
            RemoveAllTimers();
        }

        /// <summary>
        /// 添加Timer
        /// </summary>
        /// <param name="key">命名</param>
        /// <param name="callback">回调函数</param>
        /// <param name="period">间隔时间</param>
        /// <param name="dueTime">延迟时间</param>
        /// <param name="data">数据</param>
        internal void AddTimer(string key, TimerCallback callback, int period, int dueTime = 0, object data = null)
        {
            // An empty string is rejected the same way as null, with ArgumentNullException.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            // Without this step, Add would throw on a repeated key and the old timer would keep
            // firing.
            RemoveTimer(key);
            // The timer starts on construction, and its callback runs on a thread-pool thread with
            // data as its state. For example, dueTime 500 and period 1000 fire at 0.5 s, 1.5 s and
            // 2.5 s.
            TimerInfo ti = new TimerInfo(new System.Threading.Timer(callback, data, dueTime, period), callback, period, dueTime, data);
            _mDicTimers.Add(key, ti);
        }

        /// <summary>
        /// 改变Timer执行时间
        /// </summary>
        /// <param name="key">命名</param>
        /// <param name="period">间隔时间</param>
        /// <param name="dueTime">延迟时间</param>
        /// <returns>是否修改成功</returns>
        internal bool ChangeTimer(string key, int period, int dueTime)
        {
            if (!_mDicTimers.ContainsKey(key))
            {
                // An unknown key yields false and no timer is created.
                return false;
            }
            TimerInfo ti = _mDicTimers[key];
            ti.Period = period;
            ti.DueTime = dueTime;
            // Timer.Change takes dueTime before period, the reverse of this method's parameter
            // order.
            return ti.WatchTimer.Change(dueTime, period);
        }

        /// <summary>
        /// 是否存在该Timer
        /// </summary>
        /// <param name="key">命名</param>
        /// <returns>是否存在</returns>
        internal bool HasTimer(string key)
        {
            return _mDicTimers.ContainsKey(key);
        }

        /// <summary>
        /// 删除Timer
        /// </summary>
        /// <param name="key">命名</param>
        internal void RemoveTimer(string key)
        {
            if (!_mDicTimers.ContainsKey(key))
            {
                return;
            }

            TimerInfo ti = _mDicTimers[key];
            _mDicTimers.Remove(key);
            // Dispose stops future callbacks, though a callback already running may still finish.
            ti.WatchTimer.Dispose();
        }

        /// <summary>
        /// 删除所有Timer
        /// </summary>
        internal void RemoveAllTimers()
        {
            foreach (string key in _mDicTimers.Keys)
            {
                _mDicTimers[key].WatchTimer.Dispose();
            }
            // Clearing after the loop avoids modifying the dictionary while its keys are being
            // enumerated.
            _mDicTimers.Clear();
        }
    }
}
