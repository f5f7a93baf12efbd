using Xunit;

// A purchase notice line splits at its commas, except inside a quoted field, whose quotes go and whose doubled quotes become one.
public class CsvPerserTests
{
	[Fact]
	public void QuotedFieldKeepsItsCommaAndUndoublesItsQuotes()
	{
		// the form PaymentManager.DidFinishedInAppPurchase reads: platform, product, transaction, signature, receipt fields
		string[] fields = CsvPerser.decodeLine("android,gem_100,tx1,c2ln,{a:1},\"order,\"\"7\"\"\",\"pkg\",1400000000,0,tok");

		Assert.Equal(new[] { "android", "gem_100", "tx1", "c2ln", "{a:1}", "order,\"7\"", "pkg", "1400000000", "0", "tok" }, fields);
	}
}
