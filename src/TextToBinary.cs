/*
 * Hands the given text to a TMemoryStream and calls its saveToBinary with the output path.
 */
using UnityEngine;
using GarnoVik.MemStream;

public class TextToBinary {
	public TextToBinary (string textData, string outPath)
	{
		TMemoryStream fs = new TMemoryStream(textData);
		fs.saveToBinary(outPath);
	}
}
