/*
 * Draws text as one SpriteRenderer per character, using a bitmap font sheet that is loaded once
 * into static tables shared by every instance. UpdateText hides the previous sprites and pushes
 * them into a per-instance pool. It then walks the lowercased text, building lines of sprites with
 * null entries for whitespace, wrapping when needed, and finally positions each sprite from the
 * chosen alignment. SetVisible toggles those sprites. DestroySprites deletes every child and drops
 * the pool, so the next UpdateText rebuilds it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

[ExecuteInEditMode]
public class SpriteText : MonoBehaviour 
{
	protected static Vector3 defaultScale = new Vector3(1f,1f,1f);

	public static bool initialised = false;

	/// <summary>
	/// Each inner list holds one entry per character of a line: a sprite for glyphs and inserts,
	/// and null for whitespace. textLines keeps the matching characters, one per entry.
	/// </summary>
	[HideInInspector]
	public List<List<SpriteRenderer>> lines;

	[HideInInspector]
	public List<float> lineWidths;

	[HideInInspector]
	public List<float> lineHeights;

	[HideInInspector]
	public List<string> textLines;

	[HideInInspector]
	public float lineHeightsTotal;

	/// <summary>
	/// The text is lowercased before lookup. '\n', '\r' and '|' start a new line, and "~N~" places
	/// spriteInserts[N].
	/// </summary>
	[Multiline]
	public string text = "text";

	public float lineSpacing = 8f;
	public float tracking = 0f;
	/// <summary>
	/// The horizontal advance for any character that has no sprite in the font.
	/// </summary>
	public float whitespaceLength = 4f;
	
	public float width = 48f;
	public float height = 16f;

	public AlignHoriz alignHoriz = AlignHoriz.LEFT;
	public AlignVert alignVert = AlignVert.TOP;

	public bool wordWrap = false;
	/// <summary>
	/// Inset applied on each side of the width by height box, used for both wrapping and alignment.
	/// </summary>
	public float border = 0f;

	public Color color = Color.white;

	public Sprite[] spriteInserts;

	public bool visible = true;
	public string sortingLayerName = "Default";

	public bool editorRefresh = false;

	public enum AlignHoriz
	{
		LEFT = 0,
		CENTER = 1,
		RIGHT = 2
	}

	public enum AlignVert
	{
		TOP = 0,
		CENTER = 1,
		BOTTOM = 2
	}

	/// <summary>
	/// Recycled renderers waiting for reuse. They are disabled and parked under spritePoolAnchor.
	/// </summary>
	protected Stack<SpriteRenderer> spritePool;
	protected GameObject spritePoolAnchor;

	protected RectTransform rectTransform;

	
	public static Dictionary<char,Sprite> characters;
	public static Sprite[] sprites;

	// Use this for initialization
	void Awake () 
	{
		// Optional. When present, its sizeDelta replaces width and height in UpdateText.
		rectTransform = GetComponent<RectTransform>();
	}

	private void InitPool()
	{
		spritePool = new Stack<SpriteRenderer>();
		spritePoolAnchor = new GameObject("pool");
		spritePoolAnchor.transform.parent = transform;
	}

	private void InitCharacters()
	{
		// The index lookups below require the sheet to hold at least 53 slices. Slices 26 and 27
		// are never mapped.
		sprites = Resources.LoadAll<Sprite>("Textures/font-small-chunk-8x8");

		Dictionary<char,Sprite> dict = new Dictionary<char, Sprite>();

		dict.Add('a',sprites[0]);
		dict.Add('b',sprites[1]);
		dict.Add('c',sprites[2]);
		dict.Add('d',sprites[3]);
		dict.Add('e',sprites[4]);
		dict.Add('f',sprites[5]);
		dict.Add('g',sprites[6]);
		dict.Add('h',sprites[7]);
		dict.Add('i',sprites[8]);
		dict.Add('j',sprites[9]);
		dict.Add('k',sprites[10]);
		dict.Add('l',sprites[11]);
		dict.Add('m',sprites[12]);
		dict.Add('n',sprites[13]);
		dict.Add('o',sprites[14]);
		dict.Add('p',sprites[15]);
		dict.Add('q',sprites[16]);
		dict.Add('r',sprites[17]);
		dict.Add('s',sprites[18]);
		dict.Add('t',sprites[19]);
		dict.Add('u',sprites[20]);
		dict.Add('v',sprites[21]);
		dict.Add('w',sprites[22]);
		dict.Add('x',sprites[23]);
		dict.Add('y',sprites[24]);
		dict.Add('z',sprites[25]);
		dict.Add('0',sprites[28]);
		dict.Add('1',sprites[29]);
		dict.Add('2',sprites[30]);
		dict.Add('3',sprites[31]);
		dict.Add('4',sprites[32]);
		dict.Add('5',sprites[33]);
		dict.Add('6',sprites[34]);
		dict.Add('7',sprites[35]);
		dict.Add('8',sprites[36]);
		dict.Add('9',sprites[37]);
		dict.Add('%',sprites[38]);
		dict.Add('?',sprites[39]);
		dict.Add('!',sprites[40]);
		dict.Add('.',sprites[41]);
		dict.Add(',',sprites[42]);
		dict.Add('@',sprites[43]);
		dict.Add('\'',sprites[44]);
		dict.Add('"',sprites[45]);
		dict.Add('\\',sprites[46]);
		dict.Add('-',sprites[47]);
		dict.Add('+',sprites[48]);
		dict.Add('(',sprites[49]);
		dict.Add(')',sprites[50]);
		dict.Add('=',sprites[51]);
		dict.Add('/',sprites[52]);

		characters = dict;

		initialised = true;
	}

	

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(transform.position,new Vector3(width,height,0));

		if ( border > 0 )
		{
			Gizmos.color = Color.green;
			// The inner green box shows the area left after the border is taken off each side.
			Gizmos.DrawWireCube(transform.position,new Vector3(width-border*2f,height-border*2f,0));
		}
	}

	public void SetText( string str )
	{
		text = str;
		UpdateText();
	}

	public void SetVisible( bool value )
	{
		visible = value;
		// Hiding with no pool removes all children outright. Otherwise existing renderers are
		// toggled, skipping the null whitespace entries.
		if ( !value && spritePool == null )
		{
			DestroySprites();
			return;
		}
		else if (lines != null)
		{
			foreach (List<SpriteRenderer> list in lines)
			{
				foreach (SpriteRenderer s in list)
				{
					if ( s != null ) s.enabled = value;
				}
			}
		}
	}

	public void DestroySprites()
	{
		lines = null;
		spritePool = null;
		spritePoolAnchor = null;

		// Children are collected first so that destroying them does not alter the transform
		// hierarchy while it is being enumerated.
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in transform  ) 
		{
			children.Add( child.gameObject );
		}

		children.ForEach(child => DestroyImmediate(child));
	}

	void OnDestroy()
	{
		DestroySprites();
	}

	public void UpdateText()
	{
		if ( !initialised )
		{
			InitCharacters();
		}

		// With no pool, any leftover children are untracked, so they are cleared before a fresh
		// pool and anchor are made.
		if ( spritePool == null )
		{
			DestroySprites();
			InitPool();
		}

		// Previous sprites are hidden and pushed to the pool, so the layout below reuses them
		// instead of creating new objects.
		if ( lines != null )
		{
			foreach (List<SpriteRenderer> list in lines)
			{
				foreach (SpriteRenderer pooled in list)
				{
					if ( pooled != null ) 
					{
						pooled.enabled = false;
						pooled.transform.parent = spritePoolAnchor.transform;

						spritePool.Push(pooled);
					}
				}
			}
		}

		if ( rectTransform != null )
		{
			width = rectTransform.sizeDelta.x;
			height = rectTransform.sizeDelta.y;
		}


		lines = new List<List<SpriteRenderer>>();
		lineWidths = new List<float>();
		lineHeights = new List<float>();

		textLines = new List<string>();

		lineHeightsTotal = 0;

		List<SpriteRenderer> curLine = new List<SpriteRenderer>();
		List<SpriteRenderer> newLine = new List<SpriteRenderer>();
		List<SpriteRenderer> spliced;

		List<SpriteRenderer> setVis = new List<SpriteRenderer>();

		string curLineChars = string.Empty;

		// The number of curLine entries up to and including the latest whitespace, which is where
		// the next word starts. A value of 0 means the line has no whitespace yet.
		int lastWhitespaceIndex = 0;

		char c = ' ';

		// lineWidth is the whole current line, curWidth is the word since the last whitespace, and
		// lastWhiteWidth is the line width just before the latest run of whitespace.
		float lineWidth = 0;
		float lastWhiteWidth = 0;
		float curWidth = 0;

		float curLineHeight = lineSpacing;

		string lastWrap = string.Empty;

		string processedText = text.ToLower();

		Sprite spriteToUse;

		Sprite insert = null;

		GameObject newChar;
		SpriteRenderer s;

		for ( int i=0; i<processedText.Length; i++ )
		{
			c = processedText[i];

			// Check for inserts
			if ( c == '~' && i < processedText.Length-1 && spriteInserts != null )
			{
				string numStr = string.Empty;
				int j = i+1;
				for ( ; j<processedText.Length; j++ )
				{
					c = processedText[j];
					if ( c == '~' )
					{
						j++;
						break;
					}

					if ( c < '0' || c > '9' )
					{
						// Not a number, no need for further processing
						break;
					}
					else
					{
						numStr += c;
					}
				}

				i = j-1;

				if ( numStr != string.Empty ) 
				{
					int num = int.Parse(numStr);
					if ( num < spriteInserts.Length )
					{
						insert = spriteInserts[num];
					}
					else
					{
						// No need for further processing
						continue;
					}
				}
				else 
				{
					// No need for further processing
					continue;
				}
			}
			else if ( c == '\n' || c == '\r' || c == '|' )
			{
				lines.Add(curLine);
				textLines.Add(curLineChars);
				lineWidths.Add(lineWidth);
				lineHeights.Add(curLineHeight);
				lineHeightsTotal += curLineHeight;

				lineWidth = 0;
				lastWhiteWidth = 0;
				lastWhitespaceIndex = 0;

				curWidth = 0;

				curLineHeight = lineSpacing;

				curLine = new List<SpriteRenderer>();
				curLineChars = string.Empty;
				continue;
			}

			// After insert parsing, c holds the last character examined, so the check passes
			// through the pending insert instead.
			if ( characters.ContainsKey(c) || insert != null )
			{
				if ( insert == null )
				{
					spriteToUse = characters[c];
				}
				else
				{
					spriteToUse = insert;
				}

				if ( spritePool.Count > 0 )
				{
					s = spritePool.Pop();
					newChar = s.gameObject;

					s.enabled = visible;
					newChar.name = "char-"+c+""+i;
				}
				else
				{
					newChar = new GameObject("char-"+c+""+i);
					s = newChar.AddComponent<SpriteRenderer>();
					s.enabled = visible;
				}

				newChar.transform.parent = this.transform;
				newChar.transform.localScale = defaultScale;

				s.sprite = spriteToUse;
				// Inserts keep a white tint and are recorded for the pivot correction at the end.
				// Font glyphs take the configured color.
				if ( spriteToUse == insert ) 
				{
					s.color = Color.white;
					setVis.Add(s);
				}
				else
				{
					s.color = color;
				}

				s.sortingLayerName = sortingLayerName;

				// Each line is as tall as its tallest sprite, and never shorter than lineSpacing.
				if ( spriteToUse.rect.height > curLineHeight )
				{
					curLineHeight = spriteToUse.rect.height;
				}

				insert = null;

				// Tracking is added only when the previous entry is a glyph. It is not added at
				// the start of a line or after whitespace, which matches the positioning loop
				// below.
				if ( curLine.Count > 0 && curLine[curLine.Count-1] )
				{
					lineWidth += tracking;
					curWidth += tracking;
				}

				float spriteWidth = spriteToUse.rect.width;
				curWidth += spriteWidth;
				lineWidth += spriteWidth;
				
				curLine.Add(s);
				curLineChars += c;

			}
			else 
			{
				// Non character or insert - deal with whitespace/tracking

				if ( curLine.Count > 0 && curLine[curLine.Count-1] )
				{
					// Only the first whitespace after a glyph records lastWhiteWidth, so repeated
					// spaces do not count toward the width kept for a wrapped line.
					lastWhiteWidth = lineWidth;
				}

				lineWidth += whitespaceLength;

				curLine.Add(null);

				curLineChars += " ";
				
				lastWhitespaceIndex = curLine.Count;
				
				curWidth = 0;
			}

			if ( lineWidth > width - border*2f && wordWrap ) 
			{
				// With no whitespace on the line, only the last glyph moves down. With 8-wide
				// glyphs, width 48, and no border or tracking, the seventh glyph brings lineWidth
				// to 56, so six glyphs stay at width 48 and the new line starts at 8.
				if ( lastWhitespaceIndex == 0 && curLine[curLine.Count-1] != null )
				{
					// Trailing wordwrap and no whitespace - just go on one line
					SpriteRenderer split = curLine[curLine.Count-1];

					float splitW = split.sprite.rect.width;

					lineWidth -= (tracking + splitW);
					curLine.Remove(split);

					char splitChar = curLineChars[curLineChars.Length-1];
					curLineChars = curLineChars.Substring(0,curLineChars.Length-1);

					lines.Add(curLine);
					textLines.Add(curLineChars);
					lineWidths.Add(lineWidth);
					lineHeights.Add(curLineHeight);
					lineHeightsTotal += curLineHeight;


					lineWidth = splitW;
					curLineHeight = lineSpacing;

					lastWhiteWidth = 0;
					lastWhitespaceIndex = 0;

					curWidth = splitW;

					curLine = new List<SpriteRenderer>{split};
					curLineChars = string.Empty + splitChar;
				}
				else
				{
					// Cut at lastWhitespaceIndex
					spliced = curLine.Splice(lastWhitespaceIndex,curLine.Count-lastWhitespaceIndex);

					lastWrap = curLineChars.Substring(lastWhitespaceIndex,curLineChars.Length-lastWhitespaceIndex);

					lines.Add(curLine);
					
					// Set string
					textLines.Add(curLineChars.Substring(0, lastWhitespaceIndex));

					lineWidths.Add(lastWhiteWidth);
					lineHeights.Add(curLineHeight);
					lineHeightsTotal += curLineHeight;

					lastWhiteWidth = 0;
					lastWhitespaceIndex = 0;

					curLine = spliced;
					curLineChars = lastWrap;

					lineWidth = curWidth;
				}
			}
		}

		// The final line is always committed, so empty text still yields one empty line.
		lines.Add(curLine);
		textLines.Add(curLineChars);
		lineWidths.Add(lineWidth);
		lineHeights.Add(curLineHeight);
		lineHeightsTotal += curLineHeight;
		
		// Space em out
		Vector3 pos = new Vector3(0,0,-0.01f);
		float posX; 
		float posY = 0;
		float lineX = 0f;
		float lineY = 0f;

		// lineY is the top of the text block, with the origin at the box centre. With height 16,
		// border 0 and a total line height of 8, BOTTOM gives -8+8=0.
		if ( alignVert == AlignVert.TOP ) {
			lineY = Mathf.Round( height*0.5f - border );
		} else if ( alignVert == AlignVert.CENTER ) {
			lineY = Mathf.Round( lineHeightsTotal*0.5f );
		} else if ( alignVert == AlignVert.BOTTOM ) {
			lineY = Mathf.Round( -height*0.5f + (lineHeightsTotal+border) );
		}
		

		for( int l=0; l<lines.Count; l++ )
		{
			posX = 0;
			lastWhitespaceIndex = 0;

			// Empty lines keep the previous lineX, since they place no sprites.
			if ( lines[l].Count > 0 )
			{
				if ( alignHoriz == AlignHoriz.LEFT ) {
					lineX = Mathf.Round( -width*0.5f + border );
				} else if ( alignHoriz == AlignHoriz.CENTER ) {
					lineX = Mathf.Round( -lineWidths[l]*0.5f );
				} else if ( alignHoriz == AlignHoriz.RIGHT ) {
					lineX = Mathf.Round( width*0.5f - (lineWidths[l]+border));
				}
			}

			// posY moves down half a line before placing the sprites and another half after, so
			// each sprite sits centred vertically in its line.
			posY -= lineHeights[l]*0.5f; 

			for ( int i=0; i<lines[l].Count; i++ )
			{
				s = lines[l][i];

				if ( s != null ) 
				{
					if ( i > lastWhitespaceIndex )
					{
						posX += tracking;
					}

					// Each sprite is placed at its centre: half its width is added before it is
					// placed and half after.
					posX += s.sprite.rect.width*0.5f;
					pos.x = lineX + posX;
					pos.y = lineY + posY;

					s.gameObject.transform.localPosition = pos;

					posX += s.sprite.rect.width*0.5f;
				}
				else
				{
					posX += whitespaceLength;
					lastWhitespaceIndex = i+1;
				}
			}

			posY -= lineHeights[l]*0.5f;
		}

		if ( setVis.Count > 0 ) 
		{
			// Shifts each insert back by its bounds centre, so its visual centre lands on the
			// computed position whatever its pivot. Font glyphs get no such shift.
			foreach ( SpriteRenderer spr in setVis )
			{
				// Bizarrely, have to do EXTRA offset for images
				Vector3 adjust = new Vector3( spr.sprite.bounds.min.x + spr.sprite.bounds.size.x*0.5f, spr.sprite.bounds.min.y + spr.sprite.bounds.size.y*0.5f );
				spr.gameObject.transform.localPosition -= adjust;
			}
		}
	}
}

public static class SpliceExtension 
{
	// http://stackoverflow.com/questions/6038118/c-sharp-splice-equivalent
	public static List<T> Splice<T>(this List<T> Source, int Start, int Size)
	{
		// Returns Size items from Start and removes them from Source. RemoveRange throws if the
		// range runs past the end of the list.
		List<T> Return = Source.Skip(Start).Take(Size).ToList();
		Source.RemoveRange(Start, Size);
		return Return;
	}
}
