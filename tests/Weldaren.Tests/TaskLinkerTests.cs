/*
 * Two facts drive a TaskLinker by hand, calling MoveNext until it returns false, on Step
 * coroutines that log their name, yield once and may then throw. Both clear the HttpErrorManager
 * singleton first, since its errors outlive each test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xunit;

// A request chain that fails: the linker stops, records the error once and reports completion once.
[Collection("engine")]
public class TaskLinkerTests
{
	static IEnumerator Step(List<string> log, string name, Exception fail = null)
	{
		log.Add(name);
		yield return 0;
		if (fail != null) throw fail;
	}

	[Fact]
	public void FailingTaskEndsTheChainAndRecordsACriticalError()
	{
		HttpErrorManager.instance.clear();
		var log = new List<string>();
		int completed = 0;
		var linker = new TaskLinker("test", 0.3f);
		linker.DidCompleteEvent += l => completed++;
		linker.addTask(Step(log, "first", new InvalidCastException("bad reply")));
		linker.addTask(Step(log, "second"));

		while (linker.MoveNext()) { }

		Assert.True(linker.mIsError);
		// Only "first" shows the second task never ran after the throw.
		Assert.Equal(new[] { "first" }, log);
		Assert.Equal(1, completed);
		Assert.True(HttpErrorManager.instance.has());
		Assert.Equal(HttpError.ERROR.SYSTEM_CRITICAL, HttpErrorManager.instance.peek().mError);
	}

	[Fact]
	public void ServerErrorAlreadyRecordedIsKept()
	{
		HttpErrorManager.instance.clear();
		var error = new HttpError(HttpError.ERROR.MAINTENANCE, "maintenance");
		HttpErrorManager.instance.add(error);
		var linker = new TaskLinker("test", 0.3f);
		linker.addTask(Step(new List<string>(), "first", new HttpException(error)));

		while (linker.MoveNext()) { }

		Assert.True(linker.mIsError);
		// The same object, not a new SYSTEM_CRITICAL error, stays at the head of the queue.
		Assert.Same(error, HttpErrorManager.instance.peek());
	}
}
