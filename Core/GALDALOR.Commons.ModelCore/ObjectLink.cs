/*
 * Pairs display text with a getter for the linked object. The object-taking constructor wraps its
 * value in a closure, so both constructors expose the same Func, and ToString returns the text.
 */
using System;

namespace GALDALOR.Commons.ModelCore
{
    public class ObjectLink : IObjectLink
    {
        public ObjectLink(string text, Func<object> o)
        {
            GetObject = o;
            Text = text;
        }

        public ObjectLink(string text, object o)
        {
            GetObject = () => o;
            Text = text;
        }

        public string Text { get; set; }

        public Func<object> GetObject { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
