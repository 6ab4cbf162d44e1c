/*
 * Names the grammar rule numbers that the reduction switch in JavaScriptExpression compares with a
 * reduced token's rule id, so that each rule maps to the element class it builds.
 * JavaScriptConstants covers conditionals, loops, increments, functions and expression lists.
 * JavaScriptProductionRules covers unit constants and variable declarations.
 */
namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>
    /// Numbers of the rules of JavaScript.grm that the elements switch on. Rules the grammar does not
    /// write (return types of functions, comma expressions) have numbers that no reduction gives.
    /// </summary>
    public enum JavaScriptConstants
    {
        /// <summary>
        /// Variants of one construct map to the same element class; for example, 118 and 119 both
        /// give IfStatement.
        /// </summary>
        Rule_IfStatement_If_Lparen_Rparen_Else = 118,
        Rule_IfStatement_If_Lparen_Rparen_Else2 = 119,
        Rule_IterationStatement_Do_While_Lparen_Rparen_Semicol = 120,
        Rule_IterationStatement_While_Lparen_Rparen = 121,
        Rule_IterationStatement_For_Lparen_Semicol_Semicol_Rparen = 122,
        Rule_IterationStatement_For_Lparen_Semicol_Semicol_Rparen2 = 123,
        Rule_IterationStatement_For_Lparen_Id_In_Id_Rparen = 124,
        Rule_IterationStatement_For_Lparen_Var_Id_In_Id_Rparen = 125,
        Rule_IncrementDecrementElement1_Id_Plus = 104,
        Rule_IncrementDecrementElement1_Id_Dash = 105,
        Rule_IncrementDecrementElement_Plus_Plus_Id = 106,
        Rule_IncrementDecrementElement_Dash_Dash_Id = 107,
        Rule_FunctionDeclaration_Function_Id_Lparen_Rparen_Lbrace_Rbrace = 138,
        Rule_FunctionDeclaration_Function_Id_Lparen_Rparen_Lbrace_Rbrace2 = 139,
        /// <summary>
        /// The reduction switch has no case for 150 to 154, so such reductions become plain
        /// JavaScriptElement.
        /// </summary>
        Rule_FunctionDeclaration_Function_Id_Lparen_Rparen_Colon_Id_Lbrace_Rbrace = 150,
        Rule_FunctionDeclaration_Function_Id_Lparen_Rparen_Colon_Id_Lbrace_Rbrace2 = 151,
        Rule_FunctionDeclaration_Id_Lparen_Rparen_Colon_Id_Lbrace_Rbrace = 152,
        Rule_FunctionExpression_Function_Lparen_Rparen_Lbrace_Rbrace = 140,
        Rule_FunctionExpression_Function_Lparen_Id_Rparen_Lbrace_Rbrace = 141,
        Rule_ExpressionList_ExpressionElement = 153,
        Rule_ExpressionList_Comma = 154,
    }

    /// <summary>Numbers of further rules of JavaScript.grm.</summary>
    public enum JavaScriptProductionRules
    {
        /// <summary>
        /// 60 and 61 both build UnitConstantElement. The switch has no case for 155, 156 or 132, so
        /// those reductions give a plain element.
        /// </summary>
        UnitConstantExpression = 60,
        UnitConstant2 = 61,
        UnitConstantExponentExpression = 155,
        UnitConstantExponent2Expression = 156,
        VariableStatementPrefix = 132,
        JavascriptVariableDeclaration1 = 135,
        JavascriptVariableDeclaration2 = 136,
    }
}
