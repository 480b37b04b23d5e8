/*
 * Describes one notification: text, title, badge number, action, tags and string arguments, with
 * flags for background, silent and badge. The constructor sets every flag to false and every
 * reference to null.
 */
using System;
using System.Collections.Generic;

namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    public class NotificationRequest
    {
        public bool Background { get; set; }
        public string Text { get; set; }
        public string Titulo { get; set; }
        /// <summary>
        /// Held as a string, separately from the Badge flag. Nothing here keeps the two consistent.
        /// </summary>
        public string BadgeNumber { get; set; }
        public string Action { get; set; }
        /// <summary>
        /// Tags and Arguments stay null until assigned, so readers must check for null rather than
        /// for empty.
        /// </summary>
        public string[] Tags { get; set; }
        public Dictionary<string, string> Arguments { get; set; }
        public bool Silent { get; set; }
        public bool Badge { get; set; }

        public NotificationRequest()
        {
            Background = false;
            Arguments = null;
            Text = null;
            Titulo = null;
            BadgeNumber = null;
            Action = null;
            Tags = null;
            Silent = false;
            Badge = false;
        }
    }
}
