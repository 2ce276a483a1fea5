using System;
using System.Collections.Generic;

namespace At.Soldera.Sms2.Shared.Utils.Flow
{
    /// <summary>
    /// Plain data holder. The setters do not check anything, so Count, OverallCount and List only
    /// agree if the producer keeps them aligned.
    /// </summary>
    public class SearchResult<T>
    {
        /// <summary>
        /// Gets or sets List.
        /// </summary>
        public System.Collections.Generic.IList<T> List { get; set; }

        /// <summary>
        /// Gets or sets Count.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Gets or sets OverallCount.
        /// </summary>
        public int OverallCount { get; set; }

        /// <summary>
        /// Gets or sets Duration.
        /// Gesamtdauer für die Ausführung.
        /// </summary>
        public double Duration { get; set; }

        /// <summary>
        /// Gets or sets IndexDuration.
        /// Dauer der Index generierung - wird dies nicht ermittelt, steht der Wert auf 0.
        /// </summary>
        public double IndexDuration { get; set; }

        /// <summary>
        /// Gets or sets CacheDuration.
        /// Dauer für die Ermittlung der Daten aus dem Cache.
        /// </summary>
        public double CacheDuration { get; set; }
    }
}
