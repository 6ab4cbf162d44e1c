/*
 * Reads a wave-elevation time series from a text file with a four-value header followed by rows of
 * time and elevation separated by spaces. The constructor parses the header, records how many
 * physical lines it spans and collects all times. Initialize must then be called: it rereads the
 * file, skips that many lines, keeps only rows inside a time window, replaces times and fills
 * elevation. The time-axis getters and GetSignal read those two lists, so they reflect the latest
 * Initialize.
 */
using System.Globalization;

namespace MELVENIX.Sesam.RecTool.Parsers
{
	public class SimaWaveParser : ITimeDomainSignal, IInitializableSignal
    {
		private List<double> times = []; // The times at which the time signal is determined
		private List<double> elevation = []; // The wave elevation corresponding to the time signals in times
		private double omegaMin;
		private double omegaMax;
		private double mainHeading;
		private double originX;
		private double originY;
		private int ioption;
		private int nwave = -1;
		private double ignoreSmallerThan;
		private double ignoreLargerThan;
		private string fileName;
		readonly double TOL = 1e-6; // variable for testing equality with zero. Can possibly be optimised
		/// <summary>
		/// Counts every line read during the header scan, blank and '#' lines included, so
		/// Initialize can skip straight to the first data row.
		/// </summary>
		private int numberOfLinesBeforeRelevantDataStarts;

		public SimaWaveParser( string fileName )
		{
			if ( !File.Exists( fileName ) )
			{
				throw new FileNotFoundException( $"The file {fileName} does not exist." );
			}

			this.fileName = fileName;

			StreamReader? streamReader = null;
			try
			{
				streamReader = Commons.FileHelper.StreamReaderWithRetry( fileName, 20 );

				var i = 0;
				// i counts header values found, not lines: blank and '#'-prefixed lines are read
				// and counted but do not advance it.
				while ( i < 4 )
				{
					var line = ParserHelpers.GetCleanLineThrowIfNull( streamReader.ReadLine() );
					numberOfLinesBeforeRelevantDataStarts++;
					if ( !string.IsNullOrWhiteSpace( line ) && !line.StartsWith( '#' ) )
					{
						var parts = line.Split( ',' );
						if ( i == 0 )
						{
							nwave = int.Parse( parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture );
							omegaMin = double.Parse( parts[1], NumberStyles.Float, CultureInfo.InvariantCulture );
							omegaMax = double.Parse( parts[2], NumberStyles.Float, CultureInfo.InvariantCulture );
						}
						else if ( i == 1 )
						{
							mainHeading = double.Parse( parts[0], NumberStyles.Float, CultureInfo.InvariantCulture );
						}
						else if ( i == 2 )
						{
							originX = double.Parse( parts[0], NumberStyles.Float, CultureInfo.InvariantCulture );
							originY = double.Parse( parts[1], NumberStyles.Float, CultureInfo.InvariantCulture );

							// Only an origin within TOL of (0, 0) is accepted; this throw happens
							// inside the try, so callers see the generic read error instead.
							if ( Math.Abs(originX) > TOL || Math.Abs( originY ) > TOL )
							{
								throw new Exception( $"The origin of the wave is not at (0, 0), but at ({originX:F4}, {originY:F4}). This is not supported." );
							}
						}
						else if ( i == 3 )
						{
							ioption = int.Parse( parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture );
						}
						i++;
					}
				}

				// Times collected here are replaced once Initialize clears and refills the list.
				while ( !streamReader.EndOfStream )
				{
					var line = ParserHelpers.GetCleanLineThrowIfNull( streamReader.ReadLine() );
					if ( !string.IsNullOrWhiteSpace( line ) && !line.StartsWith( '#' ) )
					{
						var parts = line.Split( ' ' );
						var time = double.Parse( parts[0], NumberStyles.Float, CultureInfo.InvariantCulture );
						times.Add( time );
					}
				}
			}
			catch ( Exception e)
			{
				throw new Exception( $"Unable to read file '{this.fileName}'." );
			}
			finally
			{
				if ( streamReader != null )
				{
					streamReader.Close();
				}
			}
		}
		public void Initialize(double ignoreTimesSmallerThan, double ignoreTimesLargerThan )
		{
			ignoreLargerThan = ignoreTimesLargerThan;
			ignoreSmallerThan = ignoreTimesSmallerThan;
			// Clearing makes repeated calls replace earlier results rather than append to them.
			times.Clear();
			elevation.Clear();

			StreamReader? streamReader = null;
			try
			{
				streamReader = Commons.FileHelper.StreamReaderWithRetry( fileName, 20 );

				for ( int i = 0; i < numberOfLinesBeforeRelevantDataStarts; i++ )
				{
					streamReader.ReadLine();
				}

				while ( !streamReader.EndOfStream )
				{
					var line = ParserHelpers.GetCleanLineThrowIfNull( streamReader.ReadLine() );
					if ( !string.IsNullOrWhiteSpace( line ) && !line.StartsWith( '#' ) )
					{
						var parts = line.Split( ' ' );
						var time = double.Parse( parts[0], NumberStyles.Float, CultureInfo.InvariantCulture );
						// Bounds are inclusive: with rows at 0, 0.5, 1.0 and 1.5 and bounds 0.5
						// and 1.0, times becomes [0.5, 1.0] with their two elevations.
						if(time >= ignoreSmallerThan && time <= ignoreLargerThan )
						{
							times.Add( time );
							elevation.Add( double.Parse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture) );
						}
					}
				}
			}
			catch ( Exception e )
			{
				throw new Exception( $"Unable to read file '{fileName}'." );
			}
			finally
			{
				if ( streamReader != null )
				{
					streamReader.Close();
				}
			}
		}
		public double GetHeadingDeg()
		{
			return mainHeading;
		}
		/// <summary>
		/// First and Last throw on an empty list, so these need at least one retained time.
		/// </summary>
		public double GetInitialTime()
		{
			return times.First();
		}
		public double GetFinalTime()
		{
			return times.Last();
		}
		public double GetDeltaT()
		{
			return ParserHelpers.GetStepSize( times );
		}
		public int GetNumberOfTimeInstants()
		{
			return times.Count;
		}
		public IEnumerable<double> GetSignal(int component)
		{
			// Only a single elevation signal exists, so indexed access is not supported.
			throw new NotSupportedException();
		}
		public IEnumerable<double> GetSignal()
		{
			return elevation;
		}
		public bool IsMotionDisplacement()
		{
			return false;
		}
		public bool IsWaveElevation()
		{
			return true;
		}
	}
}
