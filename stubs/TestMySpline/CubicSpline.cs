// Stand-in for TestMySpline.CubicSpline (the cubic-spline sample whose ArrayUtil.cs is in src/TestMySpline): geometric natural-spline fit.
using System;

namespace TestMySpline
{
	/// <summary>
	/// Natural cubic splines (second derivative 0 at both ends) solved with the tridiagonal (Thomas) algorithm.
	/// </summary>
	public class CubicSpline
	{
		/// <summary>
		/// Fits the curve through the points (x[i], y[i]) in order. Each point is given the parameter t = cumulative
		/// chord length (distance along the polyline); x(t) and y(t) are fitted as separate natural cubic splines and
		/// sampled at nOutputPoints evenly spaced t from 0 to the total length, so the first and last outputs are the
		/// first and last points. Repeated consecutive points are dropped first (they add no length). With one distinct
		/// point every output is that point; with two the result is the straight segment.
		/// </summary>
		public static void FitGeometric(float[] x, float[] y, int nOutputPoints, out float[] xs, out float[] ys) {
			if (x == null || y == null)
				throw new ArgumentNullException(x == null ? "x" : "y");
			if (x.Length != y.Length)
				throw new ArgumentException("x and y must have the same length");
			if (nOutputPoints < 0)
				throw new ArgumentOutOfRangeException("nOutputPoints");
			xs = new float[nOutputPoints];
			ys = new float[nOutputPoints];
			if (x.Length == 0 || nOutputPoints == 0)
				return;

			// Keep the distinct consecutive points and their chord-length parameters.
			double[] px = new double[x.Length];
			double[] py = new double[x.Length];
			double[] t = new double[x.Length];
			int count = 0;
			for (int i = 0; i < x.Length; i++) {
				if (count > 0) {
					double dx = x[i] - px[count - 1];
					double dy = y[i] - py[count - 1];
					double d = Math.Sqrt(dx * dx + dy * dy);
					if (d <= 0)
						continue;
					t[count] = t[count - 1] + d;
				}
				px[count] = x[i];
				py[count] = y[i];
				count++;
			}
			Array.Resize(ref px, count);
			Array.Resize(ref py, count);
			Array.Resize(ref t, count);

			if (count == 1) {
				for (int j = 0; j < nOutputPoints; j++) {
					xs[j] = (float)px[0];
					ys[j] = (float)py[0];
				}
				return;
			}

			double[] mx = SecondDerivatives(t, px);
			double[] my = SecondDerivatives(t, py);
			double total = t[count - 1];
			int segment = 0;
			for (int j = 0; j < nOutputPoints; j++) {
				double s = nOutputPoints == 1 ? 0 : total * j / (nOutputPoints - 1);
				if (j == nOutputPoints - 1 && nOutputPoints > 1)
					s = total;
				while (segment < count - 2 && s > t[segment + 1])
					segment++;
				xs[j] = (float)Evaluate(t, px, mx, segment, s);
				ys[j] = (float)Evaluate(t, py, my, segment, s);
			}
		}

		// Second derivatives M[i] of the natural cubic spline through (t[i], v[i]); M[0] = M[last] = 0.
		private static double[] SecondDerivatives(double[] t, double[] v) {
			int n = t.Length;
			double[] m = new double[n];
			if (n < 3)
				return m;
			int inner = n - 2;
			double[] a = new double[inner];
			double[] b = new double[inner];
			double[] c = new double[inner];
			double[] r = new double[inner];
			for (int i = 1; i < n - 1; i++) {
				double h0 = t[i] - t[i - 1];
				double h1 = t[i + 1] - t[i];
				int k = i - 1;
				a[k] = h0;
				b[k] = 2 * (h0 + h1);
				c[k] = h1;
				r[k] = 6 * ((v[i + 1] - v[i]) / h1 - (v[i] - v[i - 1]) / h0);
			}
			// Thomas algorithm (the matrix is diagonally dominant).
			for (int k = 1; k < inner; k++) {
				double w = a[k] / b[k - 1];
				b[k] -= w * c[k - 1];
				r[k] -= w * r[k - 1];
			}
			m[inner] = r[inner - 1] / b[inner - 1];
			for (int k = inner - 2; k >= 0; k--)
				m[k + 1] = (r[k] - c[k] * m[k + 2]) / b[k];
			return m;
		}

		private static double Evaluate(double[] t, double[] v, double[] m, int i, double s) {
			double h = t[i + 1] - t[i];
			double a = (t[i + 1] - s) / h;
			double b = (s - t[i]) / h;
			return a * v[i] + b * v[i + 1] + ((a * a * a - a) * m[i] + (b * b * b - b) * m[i + 1]) * h * h / 6.0;
		}
	}
}
