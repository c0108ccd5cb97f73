using System;

namespace Construct.Model
{
    /// <summary>
    /// One construction slot: the uid of the construction and the element it is built of.
    /// </summary>
    [Serializable]
    public class Section
    {
        public string Uid;
        public string Element;
    }
}
