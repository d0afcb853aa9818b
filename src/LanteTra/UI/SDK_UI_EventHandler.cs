/*
 * A UI event handler delegate that takes the sender Element and the Event.
 */
using System;

namespace LanteTra.UI
{
    public delegate void EventHandler(Element pSender, Event pEvent);
}
