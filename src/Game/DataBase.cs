/*
 * Loads the question list from a binary Unity resource on first access and keeps it in one static
 * instance that every later caller shares.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DataBase
{
	private static DataBase _instanceInternal = null;

	public List<Question> Questions;
	public static DataBase Instance
	{
		get
		{
			if(_instanceInternal == null)
			{
				_instanceInternal = Deserialize("dictatordb");
			}
			return _instanceInternal;
		}
	}

	public static DataBase Deserialize(string filename)
	{
		using (BinaryReader reader = new BinaryReader(new MemoryStream((Resources.Load(filename) as TextAsset).bytes)))
		{
			// The two leading 32-bit integers are read first so that the reader sits at the start
			// of the question data.
			int size = reader.ReadInt32();
			int version = reader.ReadInt32();
			return new DataBase()
			{
				Questions = Serializer.DeserializeQuestions(reader),
			};
		}

	}
}
