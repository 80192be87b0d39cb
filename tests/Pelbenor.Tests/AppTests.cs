using System.IO;
using System.Text;
using Pelbenor;
using Xunit;

public class Probe
{
	public string Text = "probe";
}

public class AppTests
{
	[Fact]
	public void SerializeSignsTheFileAndTheSignatureReadsBack()
	{
		string file = Path.Combine(Path.GetTempPath(), "pelbenor-sign.xml");
		Assert.True(App.Serialize(file, new Probe()));
		Assert.True(App.IsFileSigned(file));

		byte[] data = File.ReadAllBytes(file);
		data[10] ^= 1;
		using (MemoryStream stream = new MemoryStream(data))
			Assert.False(App.IsStreamSigned(stream));
	}
}
