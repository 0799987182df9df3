/*
 * A message stamped with a new random id and the UTC creation time. ToString gives a one-line
 * summary.
 */
using System;

namespace SELVILOR.Printer
{
    public class Message
    {
        public Guid Id;
        public DateTime UtcTimestamp;
        public string Content = "";
        public Message(string content)
        {
            Id = Guid.NewGuid();
            UtcTimestamp = DateTime.UtcNow;
            Content = content;
        }

        public override string ToString()
        {
            // Content longer than 25 characters is cut to its first 25 plus "...", while len still
            // reports the full length. The id is shown as the first 12 characters of its string
            // form.
            string msg = (Content.Length > 25) ? Content.Substring(0, 25) + "..." : Content;
            return Id.ToString().Substring(0, 12) + " ... " +
            UtcTimestamp.ToShortTimeString() + " msg=" + msg + " len=" + Content.Length.ToString();
        }
    }
}
