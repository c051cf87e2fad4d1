/*
 * Gives the book descriptor XML read and write support through XmlSerializer, keyed on the runtime
 * type so each subclass maps its own fields. CLBookXml is the root element StemBookXml, holding
 * Books, then one Book with its Info and a Pages list of Page elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace Lorleria.Http
{
	public class XmlDao : AbstractDao
	{
		internal override string Serialize()
		{
			// Output is indented and carries no XML declaration.
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.OmitXmlDeclaration = true;
			 
			XmlSerializer xsSubmit = new XmlSerializer(this.GetType());
			StringWriter sww = new StringWriter();
			XmlWriter writer = XmlWriter.Create(sww, settings);
			xsSubmit.Serialize(writer, this);
			return sww.ToString();
		}

		internal override void DeSerialize(string xml)
		{
			TextReader reader = new StringReader(xml);
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			// DTDs are skipped and no resolver is set, so the reader fetches no external
			// resources.
			readerSettings.DtdProcessing = DtdProcessing.Ignore;
			readerSettings.XmlResolver = null;
			XmlReader xmlReader = XmlReader.Create(reader, readerSettings);
			object result = new XmlSerializer(this.GetType()).Deserialize(xmlReader);
			Type t = result.GetType();
			// XmlSerializer only builds a new object, so each public field of that copy is
			// assigned onto this instance by name; the copy has the same type, so every field is
			// found.
			foreach(FieldInfo field in this.GetType().GetFields())
			{
				string name = field.Name;
				FieldInfo f = t.GetField(name);
				field.SetValue(this, f.GetValue(result));
				Debug.Log("fieldName " + name);
			}
		}
	}
	
	[Serializable]
	[XmlRoot("StemBookXml")]
	public class CLBookXml : XmlDao
	{
		public BooksXAO Books;
	}

	[Serializable]
	public class BooksXAO
	{
		public BookXAO Book;
	}

	[Serializable]
	public class BookXAO
	{
		public BookInfoXAO Info;
		[XmlArray("Pages")]
		[XmlArrayItem("Page")]
		public List<BookPageXAO> Pages = new List<BookPageXAO>();
	}

	[Serializable]
	public class BookInfoXAO
	{
		public string Title;
		public string Publishing;
		public string Author;
		public string Grade;
		public string Cover;
		public string TotalPages;
	}


	[Serializable]
	public class BookPageXAO
	{
		public string Idx;
		public string ImagePath;
		public string AudioPath;
		public string DataPath;
	}
}
