/*
 * Checks ExampleDll's outPutToFile and GetColumnValue, and ExampleDll_New.classInherit, against a
 * SQL Server process started fresh for each test. The constructor reads the server's port, seeds
 * sy_obj and deletes the output file. Dispose kills the process. The file tests read the appended
 * lines back and expect the sy_obj row count (3) ahead of the five passed values.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using Xunit;

// One class, so the tests that share C:\12345.txt in the working directory don't run in parallel.
// Each test gets its own SQL Server stand-in (stubs/sqlserver.py) with sy_obj holding 3 rows.
public class ExampleDllTests : IDisposable {
    const string File = @"C:\12345.txt";
    readonly Process server = Process.Start(new ProcessStartInfo("python3",
        Path.Combine(AppContext.BaseDirectory, "../../../../stubs/sqlserver.py") + " 0") { RedirectStandardOutput = true });
    readonly string connectionString;
    readonly ExampleDll.ExampleDll dll = new ExampleDll.ExampleDll();

    public ExampleDllTests() {
        // The process's first output line becomes the port. ReadLine blocks until that line
        // arrives, so the seeding SQL waits for it.
        connectionString = "Server=127.0.0.1," + server.StandardOutput.ReadLine() + ";User ID=sa";
        Execute("create table sy_obj(id int)");
        Execute("insert into sy_obj values (1), (2), (3)");
        // File.Delete does not throw when the file is absent, so each test starts with no file.
        System.IO.File.Delete(File);
    }

    public void Dispose() => server.Kill();

    void Execute(string sql) {
        using var connection = new SqlConnection(connectionString);
        connection.Open();
        new SqlCommand(sql, connection).ExecuteNonQuery();
    }

    /// <summary>
    /// Indexing with ^1 takes the last line and throws if the file has no lines.
    /// </summary>
    string LastLine() => System.IO.File.ReadAllLines(File)[^1];

    [Fact]
    public void OutPutToFileAppendsTimeCountAndValues() {
        Assert.True(dll.outPutToFile(connectionString, "co", "user", "key", "menu", "event"));
        Assert.True(dll.outPutToFile(connectionString, "co2", "user", "key", "menu", "event"));
        Assert.Equal(2, System.IO.File.ReadAllLines(File).Length);
        // Two calls give two lines, so writes append. The line starts with a digit and ends with
        // the count 3 and the values.
        Assert.Matches(@"^\d.*\d:3:co2:user:key:menu:event$", LastLine());
    }

    [Fact]
    public void ClassInheritPassesArgumentsUnchanged() {
        new ExampleDll.ExampleDll_New().classInherit(connectionString, "co", "user", "key", "menu", "event");
        Assert.EndsWith(":3:co:user:key:menu:event", LastLine());
    }

    [Fact]
    public void GetColumnValueGivesFirstColumnOfFirstRow() {
        // Rows 2 and 3 match; the result is the first column of the first row, "2".
        Assert.Equal("2", dll.GetColumnValue("select id, 'x' from sy_obj where id >= 2 order by id", connectionString));
    }

    [Fact]
    public void GetColumnValueGivesEmptyForNoRowsAndFailedQuery() {
        Assert.Equal("", dll.GetColumnValue("select id from sy_obj where id > 3", connectionString));
        Assert.Equal("", dll.GetColumnValue("select id from missing", connectionString));
    }

    [Fact]
    public void OutPutToFileLeavesCountEmptyWhenQueryFails() {
        Execute("drop table sy_obj");
        Assert.True(dll.outPutToFile(connectionString, "co", "user", "key", "menu", "event"));
        // A failed count query leaves an empty field ("::") and still returns true.
        Assert.EndsWith("::co:user:key:menu:event", LastLine());
    }

    [Fact]
    public void OutPutToFileReturnsFalseWhenFileCannotOpen() {
        // A directory at the file path stops the file opening; finally removes it so later tests
        // can delete the path.
        Directory.CreateDirectory(File);
        try {
            Assert.False(dll.outPutToFile(connectionString, "co", "user", "key", "menu", "event"));
        } finally {
            Directory.Delete(File);
        }
    }
}
