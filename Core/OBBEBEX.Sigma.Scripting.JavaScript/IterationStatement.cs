/*
 * Runs the loop statements, which are do-while, while, two for forms and two for-in forms, taking
 * the condition, body and other parts from fixed child-token positions for each grammar rule.
 * Break and continue arrive as exceptions thrown out of the body: BreakControlException leaves the
 * loop at once, while ContinueControlException drops the rest of the current body but still runs
 * the for update and the condition before the next pass. Conditions go through Convert.ToBoolean,
 * so null is false, the string true is true, and other strings throw FormatException. Every
 * recognised form yields null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;
namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>
    /// All iteration statements.
    /// ex: while, for, do, for-each
    /// </summary>
    public class IterationStatement : JavaScriptElement
    {
        public IterationStatement(Token token) : base(token)
        {
        }

        public override object Evaluate(IContext context, object input)
        {
            NonterminalToken t = Token as NonterminalToken;
            JavaScriptElement body = null;
            switch (t.Rule.Id)
            {
                    
                // Do-while: the body is token 1 and the condition token 4, and the body runs once
                // before the condition is ever checked.
                case (int) JavaScriptConstants.Rule_IterationStatement_Do_While_Lparen_Rparen_Semicol:
                {
                    var conditionStatement =
                        t.Tokens[4].UserObject as JavaScriptElement;
                    body = t.Tokens[1].UserObject as JavaScriptElement;
                    bool condition;
                    do
                    {
                        try
                        {
                            body.Evaluate(context, null);
                        }
                        catch (BreakControlException e)
                        {
                            // break statement inside the loop
                            break;
                        }
                        catch (ContinueControlException)
                        {
                            // After continue the condition must be evaluated here, because control
                            // jumps straight to the while test and skips the evaluation below.
                            condition = Convert.ToBoolean(conditionStatement.Evaluate(context, null));
                            continue;
                        }
                        // Normal end of a pass: this result decides whether the body runs again.
                        condition = Convert.ToBoolean(conditionStatement.Evaluate(context, null));
                    } while (condition);
                    // return null object for the loop
                    return null;
                }
                // While: condition token 2, body token 4; a condition that is false at the start
                // means the body never runs.
                case (int) JavaScriptConstants.Rule_IterationStatement_While_Lparen_Rparen:
                {
                    var conditionStatement =
                        t.Tokens[2].UserObject as JavaScriptElement;
                    body = t.Tokens[4].UserObject as JavaScriptElement;
                    bool condition = Convert.ToBoolean(conditionStatement.Evaluate(context, null));
                    while (condition)
                    {
                        try
                        {
                            body.Evaluate(context, null);
                        }
                        catch (BreakControlException e)
                        {
                            // Break element encountered.
                            // no need to evaluate the 'condition' part
                            break;
                        }
                        catch (ContinueControlException)
                        {
                            // The condition is evaluated again before jumping back, because the
                            // while test only reads the local flag.
                            condition = Convert.ToBoolean(conditionStatement.Evaluate(context, null));
                            continue;
                        }
                        condition = Convert.ToBoolean(conditionStatement.Evaluate(context, null));
                    }
                    return null;
                }
                // Classic for: initialization, condition, update and body at tokens 2, 4, 6 and 8.
                // Initialization runs once with the caller's input; the body gets null as input.
                case (int)JavaScriptConstants.Rule_IterationStatement_For_Lparen_Semicol_Semicol_Rparen:
                {
                        var initialization = t.Tokens[2].UserObject as JavaScriptElement;
                        var condition = t.Tokens[4].UserObject as JavaScriptElement;
                        var incrementDecrement = t.Tokens[6].UserObject as JavaScriptElement;
                        body = t.Tokens[8].UserObject as JavaScriptElement;
                        initialization.Evaluate(context, input);
                        bool cond = Convert.ToBoolean(condition.Evaluate(context, null));
                        while (cond)
                        {
                            try
                            {
                                body.Evaluate(context, null);
                            }
                            catch (BreakControlException e)
                            {
                                break;
                            }
                            catch (ContinueControlException)
                            {
                                // Continue still runs the update before the condition, so for (i =
                                // 0; i < 3; i++) with continue on every pass still ends after
                                // three passes.
                                if (incrementDecrement != null)
                                {
                                    incrementDecrement.Evaluate(context, null);
                                }
                                cond = Convert.ToBoolean(condition.Evaluate(context, null));
                                continue;
                            }
                            // Update, then condition, ends each normal pass, in the same order as
                            // the continue path.
                            incrementDecrement.Evaluate(context, null);
                            cond = Convert.ToBoolean(condition.Evaluate(context, null));
                        }
                }
                    break;
                // In this for form every clause is optional; a missing condition counts as
                // true, so the loop runs until break.
                case (int) JavaScriptConstants.Rule_IterationStatement_For_Lparen_Semicol_Semicol_Rparen2:
                {
                    // Here the parts sit at tokens 3, 5, 7 and 9, one place to the right of the
                    // other for rule.
                    var initialization = t.Tokens[3].UserObject as JavaScriptElement;
                    var condition = t.Tokens[5].UserObject as JavaScriptElement;
                    var incrementDecrement = t.Tokens[7].UserObject as JavaScriptElement;
                    body = t.Tokens[9].UserObject as JavaScriptElement;
                    if (initialization != null)
                    {
                        initialization.Evaluate(context, input);
                    }
                    // evaluates to a boolean value expression. if this is false this
                    // loop terminates.
                    bool cond = condition != null ? Convert.ToBoolean(condition.Evaluate(context, input)) : true;
                    while (cond)
                    {
                        try
                        {
                            if (body != null)
                            {
                                // Unlike the other loops, this body receives the caller's input
                                // rather than null.
                                body.Evaluate(context, input);
                            }
                        }
                        catch (BreakControlException)
                        {
                            break;
                        }
                        catch (ContinueControlException)
                        {
                            // The ContinueControlException statement jumps to the increment
                            // expression, so we need to evaluate it before skipping this iteration:
                            if (incrementDecrement != null)
                            {
                                incrementDecrement.Evaluate(context, input);
                            }
                            cond = condition != null ? Convert.ToBoolean(condition.Evaluate(context, input)) : true;
                            continue;
                        }

                        if (incrementDecrement != null)
                        {
                            incrementDecrement.Evaluate(context, input);
                        }

                        cond = condition != null ? Convert.ToBoolean(condition.Evaluate(context, input)) : true;
                    }
                    return null;
                }
                // For-in with a bare variable: variable token 2, collection token 4, body token 6.
                // The variable is assigned each item the enumerator yields, such as each character
                // of a string or each KeyValuePair of a dictionary.
                case (int) JavaScriptConstants.Rule_IterationStatement_For_Lparen_Id_In_Id_Rparen:
                {
                    var variable = t.Tokens[2].UserObject as JavaScriptElement;
                    var collectionName =
                        t.Tokens[4].UserObject as JavaScriptElement;
                    // Execute until no more in the collection or Break is encountered.
                    body = t.Tokens[6].UserObject as JavaScriptElement;
                    // Any IEnumerable is accepted; a null result or a value that is not enumerable
                    // goes to the error branch below.
                    var jsEnumerable = collectionName.Evaluate(context, input) as IEnumerable;
                    if (jsEnumerable != null)
                    {
                        foreach (object item in jsEnumerable)
                        {
                            // Assignment happens before each body run, so after the loop the
                            // variable holds the last item reached, or is left unchanged if the
                            // collection was empty.
                            variable.Assign(context, item);
                            try
                            {
                                body.Evaluate(context, null);
                            }
                            catch (BreakControlException e)
                            {
                                // Break element encountered.
                                break;
                            }
                            catch (ContinueControlException)
                            {
                                // Next in the collection
                            }
                        }
                    }
                    else
                    {
                        // The message quotes this loop's whole source expression, and it is logged
                        // before it is thrown.
                        string errmsg = string.Format("Collection in expression {0} can not be enumerated",
                            this.Expression);
                        LogUtility.Error(errmsg);
                        throw new Exception(errmsg);
                    }
                    return null;
                }
        
                // For-in declaring the variable with var: the same steps as above, with the parts
                // at tokens 3, 5 and 7.
                case (int) JavaScriptConstants.Rule_IterationStatement_For_Lparen_Var_Id_In_Id_Rparen:
                {
                    var variableElement =
                        t.Tokens[3].UserObject as JavaScriptElement;
                    var collectionName =
                        t.Tokens[5].UserObject as JavaScriptElement;
                    JavaScriptElement funcBody = t.Tokens[7].UserObject as JavaScriptElement;
                    // The collection is evaluated once, before the first pass; for a List<object>,
                    // adding or removing items inside the body makes the enumerator throw
                    // InvalidOperationException.
                    var enumerable = collectionName.Evaluate(context, input) as IEnumerable;
                    if (enumerable != null)
                    {
                        foreach (var item in enumerable)
                        {
                            variableElement.Assign(context, item);
                            try
                            {
                                funcBody.Evaluate(context, null);
                            }
                            catch (BreakControlException e)
                            {
                                // Break element encountered.
                                break;
                            }
                            catch (ContinueControlException)
                            {
                                // Next in the collection
                            }
                        }
                    }
                    else
                    {
                        string errmsg = string.Format("Collection in expression {0} can not be enumerated",
                            this.Expression);
                        LogUtility.Error(errmsg);
                        throw new Exception(errmsg);
                    }
                }
                    // This form, like the first for form, leaves the switch and reaches the shared
                    // return null at the end.
                    break;
                default:
                    // Any other rule id is rejected instead of being treated as a no-op.
                    throw new System.NotImplementedException("Unknown parsing rule");

            }
            return null;
        }
    }
}
