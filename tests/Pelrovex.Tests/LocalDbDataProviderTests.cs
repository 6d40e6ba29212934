/*
 * Writes a small base list in a sectioned text format, with a byte-order mark, to a temp file,
 * then checks that LocalDbDataProvider reads one entry per section. The section name becomes the
 * caption, a File connection gives a file base with its path unquoted, and a Srvr plus Ref
 * connection gives a server base.
 */
using Pelrovex.DataProviders;
using Xunit;

namespace Pelrovex.Tests;

public class LocalDbDataProviderTests
{
    [Fact]
    public async Task ReadsFileAndServerBasesFromOneCList()
    {
        var file = Path.GetTempFileName();
        File.WriteAllText(file, """
            [Бухгалтерия]
            Connect=File="C:\Bases\Acc";
            ID=0f1e2d3c-0000-0000-0000-000000000001
            OrderInList=0
            [Зарплата]
            Connect=Srvr="srv1c";Ref="zup";
            ID=0f1e2d3c-0000-0000-0000-000000000002
            """, new System.Text.UTF8Encoding(true));

        var bases = (await new LocalDbDataProvider(file).GetAccountDatabaseList()).AccountDatabaseList;
        // The file is deleted before the asserts so that a failing check does not leave it behind.
        File.Delete(file);

        Assert.Equal(2, bases.Count);
        Assert.Equal(("Бухгалтерия", Guid.Parse("0f1e2d3c-0000-0000-0000-000000000001"), true, "C:\\Bases\\Acc"),
            (bases[0].Caption, bases[0].ID, bases[0].IsFile, bases[0].FilePath));
        Assert.Equal(("Зарплата", false, "srv1c", "zup"), (bases[1].Caption, bases[1].IsFile, bases[1].ServerName, bases[1].DbName));
    }
}
