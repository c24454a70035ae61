/*
 * A base controller whose constructor calls the virtual Init, so subclasses register their
 * handlers just by being created; the helpers forward to the shared MessageManager.
 */
namespace RalsaLio
{
    public class Controller 
    {
        public Controller()
        {
            Init();
        }


        protected virtual void Init() { }


        protected void AddMessageHandler(string name, MessageManager.MessageCallback cb)
        {
            Singleton<MessageManager>.Instance.AddMessageHandler(name, cb);
        }

        protected void SendMessage(string name,params object[] objs)
        {
            Singleton<MessageManager>.Instance.SendMessage(name, objs);
        }


    }

}
