using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
	public class PlayTests
	{
		static string Repo()
		{
			var dir = new DirectoryInfo(AppContext.BaseDirectory);
			while (!File.Exists(Path.Combine(dir.FullName, "Game.sln"))) dir = dir.Parent;
			return dir.FullName;
		}

		// stubs/server/charts/tiny.bytes is ChartWriter.Tiny(); WRITE_CHARTS=1 writes it anew.
		[Fact]
		public void ShippedChartIsTiny()
		{
			string path = Path.Combine(Repo(), "stubs", "server", "charts", "tiny.bytes");
			if (Environment.GetEnvironmentVariable("WRITE_CHARTS") == "1") File.WriteAllBytes(path, ChartWriter.Tiny());
			Assert.Equal(ChartWriter.Tiny(), File.ReadAllBytes(path));
		}
	}
}
