/// <summary>
/// Holds an integer rectangle spanning columns x to x+width−1 and rows y to y+height−1, with right
/// and bottom edges exclusive for Contains and Intersects. Clamp pulls a point onto the nearest
/// cell inside, and MoveTo adds one offset to both axes. Contains is virtual, so subclasses can
/// narrow it.
/// </summary>
public class Oblong {
	
	public int x, y, width, height;

	public Oblong(int x = 0, int y = 0, int width = 0, int height = 0) {
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
	}

	public void MoveTo(int x, int y, int offset = 0) {
		this.x = x + offset;
		this.y = y + offset;
	}

	public void MoveTo(Pos p, int offset = 0) {
		x = p.x + offset;
		y = p.y + offset;
	}

	public Pos Clamp(Pos p) {

		if (p.x >= x + width) {
			p.x = x + width - 1;
		}

		if (p.y >= y + height) {
			p.y = y + height - 1;
		}

		if (p.x < x) {
			p.x = x;
		}

		if (p.y < y) {
			p.y = y;
		}

		return p;
	}

	public bool Intersects (Oblong o) {
		return (o.x < x + width) && (o.x + o.width > x)
		    && (o.y < y + height) && (o.y + o.height > y);
	}

	public virtual bool Contains(int x, int y) {
		return (x >= this.x) && (y >= this.y) &&
				(x < this.x + width) && (y < this.y + height);
	}

	public virtual bool Contains(Pos p) {
		return (p.x >= x) && (p.y >= y) &&
				(p.x < x + width) && (p.y < y + height);
	}

	public override string ToString() {
		return "(" + x + "," + y + "," + width + "," + height + ")";
	}
}
