// Plays the enterprise application's part: an event fires with these values, and it calls the DLL.
new ExampleDll.ExampleDll_New().classInherit(args[0], args[1], args[2], args[3], args[4], args[5]);
