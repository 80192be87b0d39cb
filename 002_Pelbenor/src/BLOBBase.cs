/*
 * Stores one sample's result record and turns it into bytes and back. The Field* properties are
 * views over the public fields. Serialize picks XmlSerializer when the runtime object implements
 * IBlobXml, and BinaryFormatter otherwise. Deserialize makes the same choice from the type it is
 * given. After XML it runs VersionCheck; for binary it uses BLOBBinaryBinder and repairs Pressure.
 * Both methods log any exception and return null, so callers must check for null.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using static Pelbenor.Common;

namespace Pelbenor
{
    /// <summary>
    /// Adapter class for convert BLOB values of groupper results table
    /// </summary>
    [Serializable]
    public class BLOBBase
    {
        /// <summary>
        /// Each Field* property is XmlIgnore and only reads or writes a public field. XmlSerializer
        /// therefore writes each value once, under the field's own name.
        /// </summary>
        [XmlIgnore]
        public string FieldID
        {
            get
            {
                return SampleID;
            }
            set
            {
                SampleID = value;
            }
        }

        [XmlIgnore]
        public double FieldWeight
        {
            get
            {
                return SampleWeight;
            }
            set
            {
                SampleWeight = value;
            }
        }

        [XmlIgnore]
        public double FieldTime 
        {
            // Ticks counts half units. Reading divides by 2. The setter doubles the value and
            // truncates toward zero, so setting 12.7 stores 25 and reads back as 12.5.
            get
            {
                return Ticks / 2.0;
            }
            set
            {
                Ticks = (int)(value * 2);
            }
        }

        /// <summary>
        /// FieldResult1 to FieldResult4 map to Results[0] to Results[3]. A result that was never
        /// assigned reads as NaN.
        /// </summary>
        [XmlIgnore]
        public double FieldResult1
        {
            get
            {
                return Results[0];
            }
            set
            {
                Results[0] = value;
            }
        }

        [XmlIgnore]
        public double FieldResult2
        {
            get
            {
                return Results[1];
            }
            set
            {
                Results[1] = value;
            }
        }

        [XmlIgnore]
        public double FieldResult3
        {
            get
            {
                return Results[2];
            }
            set
            {
                Results[2] = value;
            }
        }

        [XmlIgnore]
        public double FieldResult4
        {
            get
            {
                return Results[3];
            }
            set
            {
                Results[3] = value;
            }
        }

        public string SampleID = "";
        public double SampleWeight = 1;
        public int TimeMax = 0;
        public int TimeMin = 0;
        public int Ticks = 0;
        /// <summary>
        /// Data has four rows, and each row is null until code assigns it.
        /// </summary>
        public double[][] Data = new double[4][];
        public double[] Averages = new double[4];
        public bool[] Channels = new bool[4];
        /// <summary>
        /// Every slot starts as NaN, so an unset result can be told apart from a computed zero.
        /// </summary>
        public double[] Results = new double[] { Double.NaN, Double.NaN, Double.NaN, Double.NaN };
        public double[] Comporator = new double[4];
        public Factor[] Factors = new Factor[4];
        /// <summary>
        /// BinaryFormatter does not run field initializers. A stream written without these fields
        /// leaves Application null and Pressure 0, which Deserialize then replaces with 100.
        /// </summary>
        [OptionalField]
        public string Application = "";
        [OptionalField]
        public double Pressure = 100.0;

        /// <summary>
        /// Hook that runs only after XML deserialization. It is empty here, so derived types
        /// override it to adjust loaded values.
        /// </summary>
        public virtual void VersionCheck()
        {
        }
        
        /// <summary>
        /// Serialize object to byte array
        /// </summary>
        /// <returns>BLOB serialized object</returns>
        public byte[] Serialize()
        {
            try
            {
                byte[] result;

                // The test uses the runtime type. A derived class that implements IBlobXml is
                // written as XML, including the members of that derived type.
                if (this is IBlobXml)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                        // An empty prefix mapped to an empty namespace stops XmlSerializer from
                        // adding the default xsi and xsd namespace declarations to the root
                        // element.
                        ns.Add("", "");
                        XmlSerializer dump = new XmlSerializer(this.GetType());

                        dump.Serialize(stream, this, ns);
                        result = stream.ToArray();
                    }
                }
                else
                {
                    // Binary output contains the full type identity, which Deserialize resolves
                    // again through BLOBBinaryBinder.
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    using (MemoryStream stream = new MemoryStream())
                    {
                        bf.Serialize(stream, this);
                        result = stream.ToArray();
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                // Callers get null instead of an exception, so a failed write has to be detected
                // by checking for null.
                App.DumpError(ex, "BLOB serialization");
                return null;
            }
        }

        /// <summary>
        /// Deserialize BLOB from byte array
        /// </summary>
        /// <param name="buffer">Byte array with serialized object</param>
        /// <param name="type">Type for deserialized object (BLOB or BLOBXML)</param>
        /// <returns>Deserialized object</returns>
        public static object Deserialize(byte[] buffer, Type type)
        {
            try
            {
                object result;

                // The choice depends on the requested type, not on the bytes. XML data read with a
                // type that does not implement IBlobXml goes to BinaryFormatter and fails. If the
                // XML type is not a BLOBBase, the VersionCheck call throws, and that exception
                // ends in the null return.
                if (typeof(IBlobXml).IsAssignableFrom(type))
                {
                    XmlSerializer dump = new XmlSerializer(type);
                    using (var stream = new MemoryStream(buffer))
                    {
                        result = dump.Deserialize(stream);
                    }
                    // Custom version checks
                    (result as BLOBBase).VersionCheck();
                }
                else
                {
                    // The binder maps the type names stored in the stream to current types before
                    // the object is built.
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    // BLOB version checks are here
                    bf.Binder = new BLOBBinaryBinder();
                    using (var stream = new MemoryStream(buffer))
                    {
                        result = bf.Deserialize(stream);
                    }
                    // The result must be a BLOBBase, otherwise the cast throws and null is
                    // returned. Any Pressure below 50, including the 0 left when the field is
                    // absent, is reset to 100.
                    var blob = (BLOBBase)result;
                    if (blob.Pressure < 50)
                        blob.Pressure = 100.0;
                }

                return result;
            }
            catch (Exception ex)
            {
                // On any failure the error is logged and null is returned. Nothing is thrown to
                // the caller.
                App.DumpError(ex, "BLOB deserialization");
                return null;
            }
        }
    }
}
