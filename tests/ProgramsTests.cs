using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

public class ProgramsTests
{
    static readonly string ProgramDll = typeof(ProgramsTests).Assembly
        .GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "ProgramDll").Value!;

    /// Starts the built program in a fresh folder on these input.txt lines and returns output.txt
    /// and the console, each with runs of tabs folded to one space.
    static (string File, string Console) Run(string program, params string[] input)
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllLines(Path.Combine(dir, "input.txt"), input);
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = dir, RedirectStandardOutput = true };
        start.ArgumentList.Add(string.Format(ProgramDll, program));
        start.Environment["DOTNET_SYSTEM_GLOBALIZATION_INVARIANT"] = "1";
        using var process = Process.Start(start)!;
        string console = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
        string Fold(string text) => Regex.Replace(text, "\t+", " ").TrimEnd('\n');
        string file = Fold(File.ReadAllText(Path.Combine(dir, "output.txt")));
        Directory.Delete(dir, true);
        return (file, Fold(console));
    }

    static string[] Directory001(int pa, int n, int pt, string mask, params string[] entries) =>
        new[] { pa, n, 2, pt }.Select(x => x.ToString()).Append(mask).Concat(entries).ToArray();

    [Theory]
    [InlineData(1, "?", "89123456789 8915 891")]
    [InlineData(2, "?", "89123456789 8915 891")]
    [InlineData(3, "?", "89123456789 8915 891")]
    [InlineData(4, "?", "89123456789 8915 891")]
    // A PA that names no pass still writes the timings and the matches.
    [InlineData(7, "?", "89123456789 8915 891")]
    // The mask's first character is the wildcard, so '?' in the key must then be matched as it is.
    [InlineData(1, "*", "891")]
    public void PhoneSearchWritesTimingsThenFittingEntries(int pa, string mask, string fitting)
    {
        string[] entries = { "89123456789", "Иванов", "89223456789", "Петров", "8915", "Смирнов",
            "79123456789", "Кузнецов", "891", "Попов" };
        var (file, console) = Run("001_ConsoleApplication1", Directory001(pa, 5, 0, mask, entries));
        string[] lines = file.Split('\n');
        Assert.Matches(@"^T1 = \d\d:\d\d:\d\d\.\d+$", lines[0]);
        Assert.Matches(@"^TP = \d\d:\d\d:\d\d\.\d+$", lines[1]);
        var expected = fitting.Split(' ')
            .Select(phone => $"Телефон: {phone} Фамилия: {entries[Array.IndexOf(entries, phone) + 1]}");
        Assert.Equal(expected.Prepend($"PA = {pa}"), lines.Skip(2));
        // With PA 7 TP is never stopped, so the console shows a later TP than the file.
        Assert.Equal(lines.Skip(2), console.Split('\n').Skip(2));
    }

    [Theory]
    // Two dedicated threads each take half of the entries.
    [InlineData(1, 20, 0.3, 0.75)]
    // With N not a multiple of M the last thread also takes the entry left over: 2 of 3.
    [InlineData(1, 3, 0.5, 0.9)]
    // Two pool items each take every other entry.
    [InlineData(3, 20, 0.3, 0.75)]
    // PA 4 ends each item's share at its first full match, here the first entry it visits.
    [InlineData(4, 20, 0.0, 0.2)]
    public void ParallelPassIsTimedAgainstSequentialPass(int pa, int n, double low, double high)
    {
        var entries = new[] { "89123456789", "Иванов", "89123456780", "Петров" }
            .Concat(Enumerable.Range(0, n - 2).SelectMany(i => new[] { "79123456789", $"Фамилия{i}" }));
        string[] lines = Run("001_ConsoleApplication1", Directory001(pa, n, 40, "?", entries.ToArray())).File.Split('\n');
        TimeSpan t1 = TimeSpan.Parse(lines[0]["T1 = ".Length..]), tp = TimeSpan.Parse(lines[1]["TP = ".Length..]);
        Assert.True(t1 >= TimeSpan.FromMilliseconds(n * 40), $"T1 = {t1}");
        Assert.InRange(tp / t1, low, high);
    }

    /// Checks the schedule block (order, total, each job's wait and turnaround in arrival order,
    /// average wait) in output.txt, followed by T and PA, and on the console.
    static void Schedule(string input, string order, int total, string jobs, string average)
    {
        string[] lines = input.Split(' ');
        var (file, console) = Run("002_ConsoleApplication1", lines);
        string block = string.Join("\n", order.Split(' ').Prepend("Порядок выполнения процессов")
            .Append($"Полное время выполнения процессов: {total}").Append("")
            .Append("Ресурс Время ожидания выполения Время выполнения").Concat(jobs.Split(", "))
            .Append($"Среднее время ожидания: {average}"));
        Assert.Matches($"^{Regex.Escape(block)}\nT = \\d+\nPA = {lines[0]}$", file);
        Assert.Contains(block, console);
    }

    [Theory]
    [InlineData("1 2 3 4 2 0 3 2 4", "Ресурс2->0 Ресурс3->3 Ресурс1->7", 9,
        "Ресурс2 0 3, Ресурс3 1 5, Ресурс1 3 5", "1.3333333333333333")]
    // A job that arrives after the previous one has finished starts at its arrival.
    [InlineData("1 2 3 0 2 3 2 4 1", "Ресурс1->0 Ресурс2->3 Ресурс3->5", 5,
        "Ресурс1 0 2, Ресурс2 0 2, Ресурс3 1 2", "0.3333333333333333")]
    public void LcfsRunsEachJobOnceInArrivalOrder(string input, string order, int total, string jobs, string average) =>
        Schedule(input, order, total, jobs, average);

    [Theory]
    // All jobs arrive at 0: each preempted job goes to the back of the queue.
    [InlineData("2 2 3 0 3 0 4 0 2", "Ресурс1->0 Ресурс2->2 Ресурс3->4 Ресурс1->6 Ресурс2->7", 9,
        "Ресурс1 4 7, Ресурс2 5 9, Ресурс3 4 6", "4.333333333333333")]
    // A job that arrived strictly before the slice end goes ahead of the preempted job.
    [InlineData("2 2 3 0 5 1 3 2 1", "Ресурс1->0 Ресурс2->2 Ресурс1->4 Ресурс3->6 Ресурс2->7 Ресурс1->8", 9,
        "Ресурс1 4 9, Ресурс2 4 7, Ресурс3 4 5", "4")]
    // A job that arrives exactly at the slice end goes after it, and earlier jobs are not queued again.
    [InlineData("2 2 2 0 4 2 3", "Ресурс1->0 Ресурс1->2 Ресурс2->4 Ресурс2->6", 7,
        "Ресурс1 0 4, Ресурс2 2 5", "1")]
    // Jobs tied at the first arrival are admitted once; a finishing job admits the next arrival.
    [InlineData("2 2 3 0 1 0 2 3 1", "Ресурс1->0 Ресурс2->1 Ресурс3->3", 4,
        "Ресурс1 0 1, Ресурс2 1 3, Ресурс3 0 1", "0.3333333333333333")]
    // A finishing job admits the next arrival with the jobs tied with it.
    [InlineData("2 2 3 0 2 1 1 1 1", "Ресурс1->0 Ресурс2->2 Ресурс3->3", 4,
        "Ресурс1 0 2, Ресурс2 1 2, Ресурс3 2 3", "1")]
    // Input out of arrival order: each turn is written back to its own job.
    [InlineData("2 2 3 4 2 0 3 2 4", "Ресурс2->0 Ресурс2->2 Ресурс3->3 Ресурс1->5 Ресурс3->7", 9,
        "Ресурс2 0 3, Ресурс3 3 7, Ресурс1 1 3", "1.3333333333333333")]
    // A preempted job is queued again when the next job arrives later, a finishing job admits a
    // job that has not arrived only when none waits, and the clock then moves to its arrival.
    [InlineData("2 2 3 0 5 0 1 10 1", "Ресурс1->0 Ресурс2->2 Ресурс1->3 Ресурс1->5 Ресурс3->10", 7,
        "Ресурс1 1 6, Ресурс2 2 3, Ресурс3 0 1", "1")]
    // The clock starts at the earliest arrival, and the order is printed from there.
    [InlineData("2 2 2 3 2 3 2", "Ресурс1->3 Ресурс2->5", 4, "Ресурс1 0 2, Ресурс2 2 4", "1")]
    public void RoundRobinSlicesByQuantum(string input, string order, int total, string jobs, string average) =>
        Schedule(input, order, total, jobs, average);

    [Fact]
    public void SchedulingWithUnknownPolicyWritesOnlyTimingLines() =>
        Assert.Matches(@"^T = \d+\nPA = 3$", Run("002_ConsoleApplication1", "3", "2", "1", "0", "1").File);
}
