/*
 * Waits for values of two input types and, once enough of each have arrived, projects the latest
 * pair into a single output message. Each side's handler stores the value, runs its optional
 * callback, bumps its counter and then tries to publish. A flag set by compare-exchange lets at
 * most one publish happen, and inputs after it are ignored. When both expected counts are zero, it
 * publishes as soon as the orchestrator has registered the interfaces, with default values for
 * both sides.
 */
using MELVENIX.Sesam.Core.Workflow.Contracts;

namespace MELVENIX.Sesam.Core.Workflow.Network.Nodes;

public sealed class JoinNode<TLeft, TRight, TOut> : AnalysisNetworkNode
{
    private readonly Func<TLeft, TRight, TOut> projector;

    private readonly int expectedLeftCount;
    private readonly int expectedRightCount;

    private readonly Action<TLeft>? leftAction;
    private readonly Action<TRight>? rightAction;

    private TLeft lastLeft;
    private TRight lastRight;
    private int leftCount;
    private int rightCount;
    /// <summary>
    /// Starts at 0 and becomes 1 on the single publish; it is read with Volatile and set by
    /// CompareExchange.
    /// </summary>
    private  int published;

    public JoinNode(
        Func<TLeft, TRight, TOut> projector,
        int expectedLeftCount = 1,
        int expectedRightCount = 1,
        Action<TLeft>? leftAction = null,
        Action<TRight>? rightAction = null
        ) : base()
    {
        // Zero is allowed, and a side expecting zero inputs is satisfied at once.
        if (expectedLeftCount < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(expectedLeftCount));
        }
        if (expectedRightCount < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(expectedRightCount));
        }

        this.projector = projector ?? throw new ArgumentNullException(nameof(projector));

        this.expectedLeftCount = expectedLeftCount;
        this.expectedRightCount = expectedRightCount;

        this.leftAction = leftAction;
        this.rightAction = rightAction;

        DefineAction<TLeft>(OnLeft);
        DefineAction<TRight>(OnRight);
        DefineOutput<TOut>();
    }

    protected override void OnInterfacesDefined()
    {
        // If both sides are “empty” in it’s input, publish immediately.
        if (expectedLeftCount == 0 && expectedRightCount == 0)
        {
            TryPublish();
        }
    }

    private void OnLeft(TLeft left)
    {
        if (IsCanceled())
        {
            return;
        }

        if (Volatile.Read(ref published) == 1)
        {
            return;
        }

        lastLeft = left;
        leftAction?.Invoke(left);
        Interlocked.Increment(ref leftCount);

        TryPublish();
    }

    private void OnRight(TRight right)
    {
        if (IsCanceled())
        {
            return;
        }

        if (Volatile.Read(ref published) == 1)
        {
            return;
        }

        lastRight = right;
        rightAction?.Invoke(right);
        Interlocked.Increment(ref rightCount);

        TryPublish();
    }

    private void TryPublish()
    {
        if (Volatile.Read(ref published) == 1)
        {
            return;
        }

        var leftSeen = Volatile.Read(ref leftCount);
        var rightSeen = Volatile.Read(ref rightCount);

        // Example: with expected counts 2 and 1, one left and one right give leftSeen 1, so
        // nothing is published until the second left arrives.
        if (leftSeen < expectedLeftCount || rightSeen < expectedRightCount)
        {
            return;
        }

        // Ensure only one publish
        if (Interlocked.CompareExchange(ref published, 1, 0) != 0)
        {
            return;
        }

        // Only the latest value of each side reaches the projector; earlier ones reach only the
        // side callbacks.
        var result = projector(lastLeft!, lastRight!);
        // JoinNode remains sync on purpose, so:
        PublishAsync(result!).GetAwaiter().GetResult();
    }
}
