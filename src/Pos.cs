/*
 * A grid coordinate with y growing downward, since UP subtracts from y. Dir returns a moved copy,
 * while Step changes this value in place. Equality and the operators compare only x and y, and d
 * is never read by these methods. ToString writes "(x,y)", which Deserialize reads back. ParsePath
 * reads bracketed pairs.
 */
using UnityEngine;
using System.Collections.Generic;

public struct Pos {
    public int x, y;
    public int d;
    public Pos(int x, int y){
        this.x = x;
        this.y = y;
        this.d = 0;
    }
    /// <summary>
    /// Directions other than the four cardinals return an unchanged copy.
    /// </summary>
    public Pos Dir(Tile.Dir d,int step=1){
        switch (d){
            case Tile.Dir.UP:
                return new Pos(x, y - step);
            case Tile.Dir.RIGHT:
                return new Pos(x + step, y);
            case Tile.Dir.DOWN:
                return new Pos(x, y + step);
            case Tile.Dir.LEFT:
                return new Pos(x - step, y);
            default:
            return this;
        }        
    }
    public void Step(Tile.Dir d,int step=1){
        switch (d){
            case Tile.Dir.UP:
                y-=step;
            break;
            case Tile.Dir.RIGHT:
                x+=step;
            break;
            case Tile.Dir.DOWN:
                y+=step;
            break;
            case Tile.Dir.LEFT:
                x-=step;
            break;
        }
    }

    /// <summary>
    /// Gives NONE for the same cell or for cells not on a shared row or column; distance does not
    /// matter, so (0,0) to (0,-7) is UP.
    /// </summary>
    public Tile.Dir DirTo(Pos p){
        if (p.x == x){
            if (p.y < y){
                return Tile.Dir.UP;
            } else if (p.y > y){
                return Tile.Dir.DOWN;
            }
        } else if (p.y == y){
            if (p.x < x){
                return Tile.Dir.LEFT;
            } else if (p.x > x){
                return Tile.Dir.RIGHT;
            }
        }

        return Tile.Dir.NONE;

    }

    public override string ToString(){
        return "("+x + "," + y + ")";
    }
    /// <summary>
    /// Drops the first and last characters and splits at the comma; a part that fails to parse
    /// gives 0. Example: "(3,-1)" gives (3,-1).
    /// </summary>
    public static Pos Deserialize(string str){
        str = str.Substring(1, str.Length-2);
        string[] pcs = str.Split(',');
        int x = 0;
        int y = 0;
        int.TryParse(pcs[0], out x);
        int.TryParse(pcs[1], out y);
        return new Pos(x, y);
    }

    public override bool Equals(object obj){
        if (!(obj is Pos)){
            return false;
        }
        return (Pos)obj == this;       
    }
    public override int GetHashCode(){
        return base.GetHashCode();
    }

    /// <summary>
    /// Returns cells clockwise from above: up, right, down, left, with diagonals between them when
    /// eightWay is set and the centre last.
    /// </summary>
    public List<Pos> GetNeighbours(bool eightWay=false, bool andCenter=false){        
        List<Pos> ns = new List<Pos>();
        ns.Add(new Pos(x,y-1));
        if (eightWay){
            ns.Add(new Pos(x + 1, y - 1));
        }
        ns.Add(new Pos(x+1, y));
        if (eightWay){
            ns.Add(new Pos(x + 1, y + 1));
        }
        ns.Add(new Pos(x,y+1));
        if (eightWay){
            ns.Add(new Pos(x - 1, y + 1));
        }
        ns.Add(new Pos(x-1,y));
        if (eightWay){
            ns.Add(new Pos(x - 1, y - 1));
        }
        if (andCenter){
            ns.Add(this);
        }
        return ns;
    }
    /// <summary>
    /// Manhattan distance: (0,0) to (2,-3) is 5.
    /// </summary>
    public int DistTo(Pos p){
        return Mathf.Abs(p.x - x) + Mathf.Abs(p.y - y);
    }
    public static Pos operator +(Pos a, Pos b){
        return new Pos(a.x +b.x, a.y + b.y);
    }
    public static Pos operator -(Pos a, Pos b){
        return new Pos(a.x - b.x, a.y - b.y);
    }
    public static Pos operator *(Pos a, int b){
        return new Pos(a.x * b, a.y * b);
    }
    public static bool operator ==(Pos a, Pos b){
        return a.x == b.x && a.y == b.y;
    }
    public static bool operator !=(Pos a, Pos b){
        return a.x != b.x || a.y != b.y;
    }

    /// <summary>
    /// Linear falloff from 1 at distance 0 to 0 at distMax or beyond. Example: distMax 4 and
    /// distance 1 give 3*0.25=0.75.
    /// </summary>
    public float DistToModifier(Pos b, int distMax){
        int d = DistTo(b);
        if (d < distMax){
            return (distMax - d) * (1f/distMax);
        } else {
            return 0;
        }
    }
    /// <summary>
    /// ',' ends an x and ']' ends a y and adds the pair; '[' and '&gt;' are skipped, and every
    /// other character is collected into the number. Example: "[1,2]&gt;[3,4]" gives (1,2),(3,4).
    /// </summary>
    public static Pos[] ParsePath(string pathStr){
        string num = string.Empty;
        int numX = 0;
        int numY = 0;
        List<Pos> positions = new List<Pos>();
        for (int i = 0; i < pathStr.Length; i++){            
            if (pathStr[i] == ']'){
                numY = int.Parse(num);
                positions.Add(new Pos(numX, numY));
                num = string.Empty;
            } else if (pathStr[i]==','){
                numX = int.Parse(num);
                num = string.Empty;
            } else if (pathStr[i] == '>' || pathStr[i] == '['){

            } else {
                num +=pathStr[i];
            }
        }
        return positions.ToArray();
    }
    /// <summary>
    /// Uses only the first two points; a path with fewer gives 0. Example: "[0,0]&gt;[2,3]" gives
    /// 5.
    /// </summary>
    public static int ParsePathDist(string pathStr){
        Pos[] path = ParsePath(pathStr);
        if (path.Length >= 2){
            return path[0].DistTo(path[1]);
        }
        return 0;
    }
}
