/*
 * Event data that pairs an error message with the SifCard it concerns; both values are fixed by
 * the constructor.
 */
using System;
using GALDALOR.Sesam.Commons.IO;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class ErrorArgs : EventArgs
    {
        public ErrorArgs(string message, SifCard card)
        {
            Message = message;
            Card = card;
        }

        public SifCard Card
        {
            get;
            private set;
        }

        public string Message
        {
            get;
            private set;
        }
    }
}
