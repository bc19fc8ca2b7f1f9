using System;
using UnityEngine;

namespace MusicXml.Domain
{
    [System.Serializable]
    public class Pitch
    {
        public int Alter;

        public int Octave;

        public char Step;

        public string BMSPitch {
            get {
                return ConvertToBmsPitch();
            }
            // The setter discards its value, so reads always recompute from Octave, Step and
            // Alter.
            set {
                
            }

        }

        /// <summary>
        /// Example: Octave 4 is passed as 4 + (-4) = 0.
        /// </summary>
        public string ConvertToBmsPitch()
        {
            int defaultBMSOctave = -4; // 실제 구문 #TRACK01에서 사용되는 옥타브값은 기본값(C4)에 -4 만큼 차이(#TRACK01에서 옥타브값 -4 -> MusicXML 옥타브 0)
            // PianoUtil이 참조하고 있는 파편화되어 있는 BMS Pitch Dictionary로 키 값을 만들어 줌
            return PianoUtil.ConvertMxlToPiano(Octave + defaultBMSOctave, this.Step.ToString(), this.Alter);
        }
    }
}
