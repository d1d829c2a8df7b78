/// <summary>
/// Keeps a count per cell in the inherited nodes array, indexed row (y) first, then column (x).
/// Each operation takes either separate indices or a Point.
/// </summary>
public class DensityGrid : Grid {
	public DensityGrid(int rows, int cols) : base(rows, cols) {
	}


	public void setDensity(int cy, int cx, int density) {
		this.nodes[cy, cx] = density;
	}

	public int getDensity(int cy, int cx) {
		return this.nodes[cy, cx];
	}

	public int getDensity(Point cell) {
		return this.nodes[cell.y, cell.x];
	}

	public void takeDensity(Point cell, byte taken) {
		this.nodes[cell.y, cell.x] -= taken;
		// Floors the result at zero; for example, a count of 3 minus 5 becomes 0.
		if(this.nodes[cell.y, cell.x] < 0) {
			this.nodes[cell.y, cell.x] = 0;
		}
	}

	public void addDensity(Point cell, byte added) {
		this.nodes[cell.y, cell.x] += added;
	}

	public void incDensity(int cy, int cx) {
		this.nodes[cy, cx] += 1;
	}

	public void incDensity(Point cell) {
		this.nodes[cell.y, cell.x] += 1;
	}

	public void decDensity(int cy, int cx) {
		this.nodes[cy, cx] -= 1;
	}

	public void decDensity(Point cell) {
		// Skips the decrement when the count is zero, so this overload never goes negative.
		if(this.nodes[cell.y, cell.x] > 0)
			this.nodes[cell.y, cell.x] -= 1;
	}
}
