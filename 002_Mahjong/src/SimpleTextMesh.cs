/*
 * Word-wraps text into a TextMesh at countCharInLine characters per line and keeps the unwrapped
 * text in Text. Show can replace the text, then enables the renderer; Hide disables it.
 */
using UnityEngine;
using System.Text;

public class SimpleTextMesh : MonoBehaviour
{
	private TextMesh mesh;
	private string textOriginal;
	public int countCharInLine = 50;

	private void Awake ()
	{
		mesh = GetComponent<TextMesh>();
	}


	public string Text {
		get {
			// Lazily takes the mesh's existing text the first time it is read.
			return textOriginal ?? (textOriginal = mesh.text);
		}
		set {
			SetText(textOriginal = value);
		}
	}

	private void SetText (string inputText) {
		int counterChar = 0;
		StringBuilder stringBuilder = new StringBuilder();
		string[] words = inputText.Split(' ');
		for (int i = 0; i < words.Length; i++) {
			// Splits an overlong word into full-width chunks, each on its own line. Example: width
			// 5 and "abcdefghijkl" give "abcde" and "fghij", then "kl" continues.
			while (words[i].Length > countCharInLine) {
				if (counterChar > 0) {
					stringBuilder.AppendLine();
					counterChar = 0;
				}
				stringBuilder.AppendLine(words[i].Substring(0, countCharInLine));
				words[i] = words[i].Remove(0, countCharInLine);
			}

			// The count covers word lengths only, not spaces. Once it passes the limit, a new line
			// starts with this word.
			if ((counterChar = counterChar + words[i].Length) > countCharInLine) {
				counterChar = words[i].Length;
				stringBuilder.AppendLine();
			}
			// Every word gets a trailing space, so the output ends with one.
			stringBuilder.Append(words[i] + " ");
		}
		mesh.text = stringBuilder.ToString();
	}

	public void Show(params object [] args) {

		if (args.Length != 0) {
			Text = args[0] as string;
		}
		mesh.GetComponent<Renderer>().enabled = true;
	}

	public void Hide(params object [] args) {
		mesh.GetComponent<Renderer>().enabled = false;
	}

}
