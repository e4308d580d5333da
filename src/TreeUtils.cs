namespace CalculatorCoreModule
{
    /// <summary>
    /// Типы токенов
    /// </summary>
    public enum ElementType
    { VARIABLE, CONSTANT, OPERATOR, FUNCTION }

    /// <summary>
    /// Возможные типы выражений
    /// </summary>
    public enum Expression
    { BLOCK, NUMBER, ID, NONE, ARGS, OTHER }
}
