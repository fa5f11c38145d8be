/*
 * Decodes one spectrum record from a byte buffer into an ID and two float arrays, read in a fixed
 * order through one shared index.
 */
using System;
using System.Windows.Forms;

using Opc.Serializing;
using Opc.Types;

namespace SpectrumViewer
{
    public partial class SpectrumDialog : Form
    {
        /// <summary>
        /// Contains the results of a spectrum measurement.
        /// </summary>
        public class SpectrumResults
        {

            /// <summary>
            /// Sequence number that the dialog compares between notifications to count lost and
            /// repeated spectra.
            /// </summary>
            public UInt16 ID { get; set; }

            public float[] Spectrum1YValues { get; set; }

            public float[] Spectrum2YValues { get; set; }


            /// <summary>
            /// A null buffer gives ID 0 and null arrays. Otherwise the fields are read in order
            /// (ID, first array, second array), each one advancing index, so changing that order
            /// would misread the later fields.
            /// </summary>
            public static SpectrumResults Decode(byte[] buffer)
            {
                SpectrumResults result = new SpectrumResults();

                if (buffer == null)
                {
                    return result;
                }

                int index = 0;

                result.ID = (UInt16)Serialize.Decode(NodeIds.UInt16, buffer, ref index);
                result.Spectrum1YValues = Serialize.DecodeArray<Single>(NodeIds.Float, buffer, ref index);
                result.Spectrum2YValues = Serialize.DecodeArray<Single>(NodeIds.Float, buffer, ref index);

                return result;
            }

        }
    }
}
