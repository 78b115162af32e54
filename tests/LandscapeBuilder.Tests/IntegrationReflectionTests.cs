/*
 * Checks LBIntegration's general helpers: finding the newest file with a given extension in a
 * temporary folder, resolving a type from the full name GetClassFullName gives, and the reflection
 * listers that write member names to the console. Sample supplies one field, property and method
 * for each visibility and static pairing, so the theory can tell which members each include flag
 * lets through. The console test swaps Console.Out for a StringWriter and restores it in finally,
 * so later output goes to the real console.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The general helpers of LBIntegration: last saved file, types by full name, and the reflection listings for developers
/// </summary>
public class IntegrationReflectionTests
{
    /// <summary>
    /// A class with a public, a private, a public static and a private static member of each kind
    /// </summary>
    public class Sample
    {
        /// <summary>
        /// The names follow the pattern Public, Private, Static or PrivateStatic plus Field,
        /// Property or Method, which the theory rebuilds from its kind words, so renaming a member
        /// breaks that lookup.
        /// </summary>
        public int PublicField;
        private int PrivateField;
        public static int StaticField;
        private static int PrivateStaticField;
        public int PublicProperty { get { return PrivateField; } }
        private int PrivateProperty { get { return PrivateStaticField; } }
        public static int StaticProperty { get { return 0; } }
        private static int PrivateStaticProperty { get { return 0; } }
        /// <summary>
        /// This is the only member with a parameter, and its float is expected in the listing as
        /// ParmType: Single.
        /// </summary>
        public void PublicMethod(float height) { }
        private void PrivateMethod() { }
        public static void StaticMethod() { }
        private static void PrivateStaticMethod() { }
    }

    [Fact]
    public void GetLastUpdatedFile_GivesTheLastWrittenFileWithTheExtension()
    {
        string folder = Directory.CreateTempSubdirectory("lbintegration").FullName;
        try
        {
            string[] names = { "new.lbsave", "old.lbsave", "newest.txt" };
            // new.lbsave was written 1 hour ago and old.lbsave 2 hours ago; newest.txt is the
            // newest file but has the wrong extension, so new.lbsave has to win.
            int[] hoursAgo = { 1, 2, 0 };
            for (int f = 0; f < names.Length; f++)
            {
                string path = Path.Combine(folder, names[f]);
                File.WriteAllText(path, names[f]);
                // The write time is set after writing, because writing itself stamps the current
                // time.
                File.SetLastWriteTime(path, DateTime.Now.AddHours(-hoursAgo[f]));
            }
            Assert.Equal("new.lbsave", LBIntegration.GetLastUpdatedFile(folder, "lbsave"));
            // A missing extension and an empty folder path both give an empty string, not null.
            Assert.Equal(string.Empty, LBIntegration.GetLastUpdatedFile(folder, "png"));
            Assert.Equal(string.Empty, LBIntegration.GetLastUpdatedFile(string.Empty, "lbsave"));
        }
        finally { Directory.Delete(folder, true); }
    }

    [Fact]
    public void GetClassTypeFromFullName_FindsTheTypeGetClassFullNameNames()
    {
        string fullName = LBIntegration.GetClassFullName(typeof(EasyRoads3Dv3.ERRoad), true);
        Assert.StartsWith("EasyRoads3Dv3.ERRoad, EasyRoads3Dv3, Version=1.0.0.0", fullName);
        // The full name resolves back to the same Type; a name from an assembly that isn't loaded
        // gives null.
        Assert.Equal(typeof(EasyRoads3Dv3.ERRoad), LBIntegration.GetClassTypeFromFullName(fullName, true));
        Assert.Null(LBIntegration.GetClassTypeFromFullName("MissingAsset.Missing, MissingAsset, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true));
        Assert.Equal(string.Empty, LBIntegration.GetClassFullName(null, true));
        // ReflectionGetMethods is expected to list public methods and leave out private ones.
        Assert.Contains(LBIntegration.ReflectionGetMethods(typeof(Sample)), method => method.Name == "PublicMethod");
        Assert.DoesNotContain(LBIntegration.ReflectionGetMethods(typeof(Sample)), method => method.Name == "PrivateMethod");
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    [InlineData(true, true)]
    public void ReflectionOutput_ListsPrivateAndStaticMembersOnlyWhenAsked(bool includePrivate, bool includeStatic)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            LBIntegration.ReflectionOutputMethods(typeof(Sample), true, includePrivate, includeStatic);
            LBIntegration.ReflectionOutputFields(typeof(Sample), includePrivate, includeStatic);
            LBIntegration.ReflectionOutputProperties(typeof(Sample), includePrivate, includeStatic);
        }
        finally { Console.SetOut(console); }
        string[] lines = output.ToString().Split(Environment.NewLine);
        foreach (string kind in new[] { "Method", "field", "property" })
        {
            // kind keeps the case the output lines use ("Method" capitalised, "field" and
            // "property" lowercase), and member is its capitalised form for Sample's names.
            string member = char.ToUpper(kind[0]) + kind.Substring(1);
            // A name only counts when it ends the line or is followed by a space, so a longer
            // member name that starts with it can't pass as a match.
            Func<string, bool> listed = name => lines.Any(line => line.EndsWith(kind + ": " + name) || line.Contains(kind + ": " + name + " "));
            Assert.True(listed("Public" + member));
            Assert.Equal(includePrivate, listed("Private" + member));
            Assert.Equal(includeStatic, listed("Static" + member));
            // PrivateStatic members show only when both flags are set.
            Assert.Equal(includePrivate && includeStatic, listed("PrivateStatic" + member));
        }
        // The parameter line is matched whole, leading space included.
        Assert.Contains(" Parm: height ParmType: Single", lines);
    }
}
