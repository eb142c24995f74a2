// Linked into every test project (Directory.Build.props): Mono 6.8 can fail a class initializer with
// "Method has zero rva" when two test classes load NLog's LogManager at the same moment, and aborts when
// two threads resolve the generated PresentationCore at once, so each test assembly runs its classes one
// after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
