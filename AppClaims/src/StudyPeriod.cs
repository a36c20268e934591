/*
 * Holds a study period from JSON: start and end dates, plus an end-of-study year stored as a plain
 * int.
 */
using System;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class StudyPeriod
    {
        [JsonProperty("endOfStudyYear")]
        public int EndOfStudyYear { get; set; }

        [JsonProperty("studyFrom")]
        public DateTime StudyFrom { get; set; }

        [JsonProperty("studyTo")]
        public DateTime StudyTo { get; set; }
    }
}
