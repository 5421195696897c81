/*
 * Loads named text blocks from a TextAsset and serves them by key. Refresh passes the asset text
 * to ParseText, which reads it line by line through NextLine. Lines starting with '#' are skipped,
 * and a line starting with "%%text" closes the previous block and opens a new one whose options
 * ParseTextOpt reads. Any other line is appended to the open block. The static helpers fetch text
 * from the holder on a given object or from the single holder in the scene.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[ComponentDescription(Name = "Text Holder Component")]
public class TextHolder : ComponentBase
{
	private Dictionary<String, string> m_text = new Dictionary<String, string>();
	private Dictionary<String, Dictionary<String, string>> m_textOptions = new Dictionary<String, Dictionary<String, string>>();
	
	public TextAsset Text = null;
	
	private String m_currentLineName = String.Empty;
	private String m_currentLineValue = String.Empty;
	private Boolean m_currentPackLine = false;
	private Dictionary<String, String> m_currentOptions = null;
	
	public static string GetText(GameObject obj, String textName)
	{
		if (obj == null)
			return String.Empty;
		TextHolder o = obj.GetComponent<TextHolder>();
		if (o == null)
			Debug.LogWarning(Logs.Fmt("Attempt to get named text '{0}', but TextHolder component not found", textName));
		// A null object gives an empty string, but a missing key on an existing holder gives null
		// from the instance GetText.
		return o != null ? o.GetText(textName) : String.Empty;
	}
	
	public static string GetTextGlobal(String textName)
	{
		String retVal = String.Empty;
		
		TextHolder[] holders = (TextHolder[])FindObjectsOfType(typeof(TextHolder));
		
		// Text is returned only when exactly one TextHolder exists; none or several log a warning
		// and give an empty string.
		if( holders.Length == 0 ){
			Debug.LogWarning("There is no 'TextHolder' objects in current scene.");
		} else 
		if( holders.Length > 1 ){
			Debug.LogWarning("There is more than one 'TextHolder' objects in current scene.");
		} else {
			retVal = TextHolder.GetText(holders[0].gameObject, textName);
		}
		
		return retVal;
	}

	void Awake ()
	{
		Refresh ();
	}
	
	public void Refresh()
	{
		if (Text != null)
		{
			String text = Text.text;

			// A leading character whose low byte is 0xFF is dropped before parsing.
			if (text.Length > 0 && (byte)text[0] == 0xFF)
				text = text.Substring(1);
				
			ParseText (text);	
		}
	}

	public String[] GetAllTextKeys()
	{
		String[] keys = new String[m_text.Count];
		
		Int32 i = 0;
		foreach(String key in m_text.Keys) 
		{
			keys[i++] = key;
		}
		
		return keys;
	}
	
	public String GetText(String p_text_name)
	{
		String retText = String.Empty;
		
		if(!m_text.TryGetValue(p_text_name, out retText))
		{
			retText = null;
		}
		
		return retText;
	}
	
	public Boolean HasText(String textName)
	{ 
		return m_text != null && m_text.ContainsKey(textName);
	}
	
	public Dictionary<String, String> GetTextOptions(String p_text_name)
	{
		Dictionary<String, String> retOpt = null;
		
		if(!m_textOptions.TryGetValue(p_text_name, out retOpt))
		{
			retOpt = null;
		}
		
		return retOpt;	
	}
	
	private Boolean ParseText(String text)
	{
		Int32 offset = 0;
		String line = String.Empty;
		String tag = "%%text";
		
		Char[] trimChars = new Char[] { '\n', '\r'};  
		
		m_currentLineName = String.Empty;
		
		m_text.Clear();
		m_textOptions.Clear();
		
		// NextLine returns an empty string only once the text is used up, so every line seen here
		// is non-empty and line[0] is safe.
		while((line = NextLine(text, ref offset)) != String.Empty)
		{
			if(line[0] == '#') // comment
			{
				continue;
			}
			else if(line.Length > tag.Length && line.Substring(0, tag.Length) == tag) 
			{
				// Text before the first header is discarded because no name is open yet. A name
				// seen twice keeps its first text and logs an error.
				if(m_currentLineName != String.Empty) 
				{
					m_currentLineValue = m_currentLineValue.TrimEnd(trimChars);
					if(!m_text.ContainsKey(m_currentLineName))
						m_text.Add(m_currentLineName, m_currentLineValue);
					else
						Debug.LogError(Logs.Fmt("Text key duplication [{0}]", m_currentLineName));
				}
				
				m_currentLineValue = String.Empty;
				
				String optLine = line.Substring(tag.Length, line.Length - tag.Length).TrimEnd(trimChars);
				optLine = optLine.TrimStart(new Char[] {' '});
				
				ParseTextOpt(optLine);
				// Options are stored under the new name only for its first occurrence.
				if(!m_textOptions.ContainsKey(m_currentLineName))
					m_textOptions.Add(m_currentLineName, m_currentOptions);
			}
			else
			{
				// With packline=true, each line loses its line break and gains a space:
				// "Hello\r\n" then "World\n" become "Hello World ", and the trailing space
				// survives the final trim of '\r' and '\n'.
				String line1 = m_currentPackLine ? String.Format("{0} ", line.TrimEnd(new Char[] { '\r', '\n' })) : line;
				m_currentLineValue = m_currentLineValue + line1;
			}
		}
		
		// The last open block is added after the loop; a text with no header is stored under the
		// empty key.
		if(!m_text.ContainsKey(m_currentLineName))
		{
			m_text.Add(m_currentLineName, m_currentLineValue.TrimEnd(new Char[] { '\r', '\n' }));
		}
		else {
			Debug.LogError(Logs.Fmt("Text key duplication [{0}]", m_currentLineName));
		}
		
		return true;
	}

	private static String NextLine(String text, ref Int32 offset)
	{
		// Each returned line keeps its '\n'; a last line without one runs to the end of the text
		// and moves offset to the text length.
		Int32 crPos = text.IndexOf('\n', offset);	// CR - 0xD  LF - 0xA
		String newLine = String.Empty;
		if (crPos == -1)
		{
			newLine = text.Substring(offset, text.Length - offset);
			offset = text.Length;
		}
		else
		{
			Int32 lineLength = crPos - offset;
			newLine = text.Substring(offset, lineLength + 1);
			offset = crPos + 1;
		}
		
		return newLine;
	}
	
	private void ParseTextOpt( String opt)
	{
		m_currentPackLine = false;
		m_currentLineName = String.Empty;
		m_currentOptions = new Dictionary<String, String>();
		
		String[] opts = opt.Split(new Char[] {';'});
		
		foreach(String o in opts)
		{
			if(String.IsNullOrEmpty(o))
			    continue;
			    
			// A part without exactly one '=' is skipped; a key repeated within one header makes
			// Dictionary.Add throw.
			String[] tmpo = o.Split(new Char[] {'='});
			
			if(tmpo.Length != 2)
			    continue;
			
			String tmpol = tmpo[0].TrimEnd(new Char[] { '\r', '\n', ' ' }).TrimStart(new Char[] {' '});
			String tmpor = tmpo[1].TrimEnd(new Char[] { '\r', '\n', ' ' }).TrimStart(new Char[] {' '});
			
			m_currentOptions.Add(tmpol, tmpor);

            // Only "name" and "packline" change parsing; every key, these two included, also lands
            // in the options dictionary.
            switch(tmpol)
			{
				case "name":
					m_currentLineName = tmpor;
				break;
				case "packline":
					m_currentPackLine = tmpor == "true";
				break;
			}
		}
	}
}
