/*
 * Shows a floating score label made of one sprite per character. The label eases one tile upward,
 * then marks itself inactive, and Kill tears its sprites down.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreGfx : EaseGfx
{
    public static Color GREY = new Color(0.6f, 0.6f, 0.6f, 1.0f);
    public static Color YELLOW = new Color(0.9f, 0.8f, 0.4f, 1.0f);
    public static Color WHITE = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    public List<SpriteRenderer> digits;
    public List<DepthSorter> digitsDs;

    public ScoreGfx( int value, int mul, Pos p )
    {
        // Overwrites the shared static YELLOW every time a label is built.
        ColorUtility.TryParseHtmlString("#ffca0a", out YELLOW);

        gameObject = new GameObject( "score"+value+"x"+mul );
        gameObject.transform.parent = Gfx.gg.anchor.transform;
        gameObject.transform.localPosition = Tile.ScreenVec(p);
        
        active = true;

        // A mul of 0 gives "x"+value, a mul above 1 gives value+"x"+mul, and a mul of 1 gives the
        // bare value. A negative value would feed '-' to int.Parse below and throw.
        string str = ""+value;
        if ( mul == 0 ) str = "x"+str;
        else if ( mul > 1 ) str = str+"x"+mul;

        float widthChar = Lib.inst.scoreDigitWidth;

        // Centres the row on the origin. For "12x3" with character width w, the first sprite sits
        // at -1.5w and the last at +1.5w.
        Vector3 localPos = new Vector3( -((str.Length-1) * widthChar)*0.5f,0 );
        digits = new List<SpriteRenderer>();
        digitsDs = new List<DepthSorter>();

        Color c = WHITE;

        for ( int i=0; i<str.Length; i++ ) 
        {
            SpriteRenderer obj = null;
            if ( str[i] == 'x' ) 
            {
                // The colour switches at the 'x' and stays for every later character. A mul-0
                // label is therefore all grey, and only the "xN" tail of a multiplied label is
                // yellow.
                c = (mul==0) ? GREY : YELLOW;
                obj = Gfx.gg.CreateSpriteObj( Lib.inst.scoreMultiX, localPos, "ui", "d"+str[i], gameObject.transform, true ); 
            }
            else
            {
                obj = Gfx.gg.CreateSpriteObj( Lib.inst.scoreDigits[int.Parse(""+str[i])], localPos, "ui", "d"+str[i], gameObject.transform, true ); 
            }

            obj.color = c;
            digits.Add( obj );
            // digitsDs[i] is read right after digits[i] is created, and Kill passes the two
            // together.
            digitsDs.Add( DepthSorter.last );
            localPos.x += widthChar;
        }

        SetMove( Tile.ScreenVec(p.Dir(Tile.Dir.UP,1)), Easing.QuadEaseOut, 20 );
    }

    public override void Main()
    {
        // Progress
        if ( UpdateMove() )
        {
            active = false;
        }
    }

    public override void Kill( bool pool )
    {
        // Removes the per-character sprites in reverse order, then destroys the parent object that
        // held them.
        for ( int i=digits.Count-1; i>-1; i-- )
        {
            Gfx.gg.DestroySpriteObj( digits[i], digitsDs[i], pool );
        }
    
        Object.Destroy(gameObject);
    }
}
