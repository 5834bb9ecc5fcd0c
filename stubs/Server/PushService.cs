// 代替正式服务器的订阅管理：四个推送服务（行情、财经日历、新闻、软件提示）共用的订阅者列表
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace ZALVETIA.Server
{
    abstract class PushService<TCallback> where TCallback : class
    {
        /// <summary>
        /// 按会话记的回调通道（Mono 每次调用给出的回调通道对象不同，会话 ID 相同）
        /// </summary>
        private readonly Dictionary<string, TCallback> subscribers = new Dictionary<string, TCallback>();

        public void Regist()
        {
            lock (subscribers)
            {
                subscribers[OperationContext.Current.SessionId] = OperationContext.Current.GetCallbackChannel<TCallback>();
            }
        }

        public void UnRegist()
        {
            lock (subscribers)
            {
                subscribers.Remove(OperationContext.Current.SessionId);
            }
        }

        /// <summary>
        /// 推给每个订阅者，通道已坏的去掉
        /// </summary>
        protected void Publish(Action<TCallback> push)
        {
            KeyValuePair<string, TCallback>[] all;
            lock (subscribers)
            {
                all = subscribers.ToArray();
            }
            foreach (KeyValuePair<string, TCallback> subscriber in all)
            {
                if (!TryPush(subscriber.Value, push))
                {
                    lock (subscribers)
                    {
                        subscribers.Remove(subscriber.Key);
                    }
                }
            }
        }

        private static bool TryPush(TCallback callback, Action<TCallback> push)
        {
            CommunicationState state = ((ICommunicationObject)callback).State;
            if (state == CommunicationState.Faulted || state == CommunicationState.Closed)
            {
                return false;
            }
            try
            {
                push(callback);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
