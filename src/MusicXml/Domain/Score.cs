/*
 * Serializable root of a parsed score holding the shortest length, identification, movement title,
 * parts and repeats. Identification is an auto-property with no initializer, so it starts null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MusicXml.Domain
{
    [System.Serializable]
    public class Score
    {
        [SerializeField]
        public int ShortestLength;
        [SerializeField]
        public Identification Identification
        {

            get;
            set;
        }

        [SerializeField]
        public string MovementTitle = string.Empty;

        [SerializeField]
        public List<Part> Parts = new List<Part>();

        [SerializeField]
        public List<Repeat> Repeats = new List<Repeat>();
    }
}
