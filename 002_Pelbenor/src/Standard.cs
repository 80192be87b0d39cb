/*
 * Holds a named set of reference values and converts it to and from XML bytes. Each value is tied
 * to a Channel.Element and carries a unit, a nominal value and lower and upper bounds. Serialize
 * writes the public properties with XmlSerializer and no namespace declarations, and Deserialize
 * reads such bytes back into a new instance. Both depend on the parameterless constructors and
 * public setters.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Pelbenor
{
	public class Standard
	{
		private String _id;
		public String Id
		{
			get { return _id; }
			set { _id = value; }
		}

		private String _description;
		public String Description
		{
			get { return _description; }
			set { _description = value; }
		}

		private Standard.Element[] _elements;
		public Standard.Element[] Elements
		{
			get { return _elements; }
			set { _elements = value; }
		}

		/// <summary>
		/// XmlSerializer needs this public parameterless constructor to build instances when
		/// reading XML.
		/// </summary>
		public Standard() { }

		public Standard(String id, String description, Element[] elements)
		{
			_id = id;
			_description = description;
			_elements = elements;
		}

		public static Standard Deserialize(Byte[] data)
		{
			XmlSerializer deserializer = new XmlSerializer(typeof(Standard));
			// Malformed XML makes Deserialize throw InvalidOperationException rather than return
			// null.
			using ( MemoryStream memoryStream = new MemoryStream(data) )
				return (Standard) deserializer.Deserialize(memoryStream);
		}

		public Byte[] Serialize()
		{
			using ( MemoryStream memoryStream = new MemoryStream() )
			{
				// No namespaces
				XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
				// Mapping the empty prefix to the empty namespace keeps the default xsi and xsd
				// declarations off the root element.
				ns.Add(String.Empty, String.Empty);

				XmlSerializer serializer = new XmlSerializer(this.GetType());
				serializer.Serialize(memoryStream, this, ns);
				// ToArray copies every written byte, whatever the stream's current position.
				return memoryStream.ToArray();
			}
		}

		// Channel.Element is "Element" to XmlSerializer too, which rejects two types of one name.
		[XmlType("StandardElement")]
		public class Element
		{
			private Channel.Element _name;
			public Channel.Element Name
			{
				get { return _name; }
				set { _name = value; }
			}

			private String _unit;
			public String Unit
			{
				get { return _unit; }
				set { _unit = value; }
			}

			private Double _standard;
			public Double Standard
			{
				get { return _standard; }
				set { _standard = value; }
			}

			private Double _min;
			public Double Min
			{
				get { return _min; }
				set { _min = value; }
			}

			private Double _max;
			public Double Max
			{
				get { return _max; }
				set { _max = value; }
			}

			/// <summary>
			/// XmlSerializer uses this to create each array entry.
			/// </summary>
			public Element() { }

			public Element(Channel.Element name, String unit, Double standard, Double min, Double max)
			{
				_name = name;
				_unit = unit;
				_standard = standard;
				_min = min;
				_max = max;
			}
		}
	}
}
