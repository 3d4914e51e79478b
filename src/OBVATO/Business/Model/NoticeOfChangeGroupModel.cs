/*
 * Holds two notice of change models, one for the actor's initial return and one for the service's,
 * both built once in the constructor. A null return for either one throws there.
 */
using OBVATO.RENBEDOR;

namespace OBVATO.Business.Model
{
    public class NoticeOfChangeGroupModel
    {
        public NoticeOfChangeGroupModel(JCESCInitialReturn actorInitialReturn, JCESCInitialReturn serviceInitialReturn)
        {
            ActorNoticeOfChange = new NoticeOfChangeModel(actorInitialReturn);
            ServiceNoticeOfChange = new NoticeOfChangeModel(serviceInitialReturn);
        }

        public NoticeOfChangeModel ActorNoticeOfChange { get; private set;}

        public NoticeOfChangeModel ServiceNoticeOfChange { get; private set; }
    }
}
