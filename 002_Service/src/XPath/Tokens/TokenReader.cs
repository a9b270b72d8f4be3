/*
 * Splits an XPath expression into tokens as soon as it is constructed. ReadNextToken tries
 * operators, symbols, numerals, literals and words in that order, so an earlier reader wins on
 * input more than one could accept. The readers are passed this object, which exposes the shared
 * cursor through LookupNextChar and MoveNextIndex. Reading stops at end of input, with Message
 * null, or at a char no reader accepts, with Message naming it; tokens read up to that point are
 * kept.
 */
namespace BravoRo.Service.XPath.Tokens
{
	using System.Xml.XPath;
	using System.Collections;

	public class TokenReader
	{
		private string _source;
		private char[] _chars;
    /// <summary>
    /// Index of the last consumed char: -1 means nothing read yet, and the next char is at _index +
    /// 1.
    /// </summary>
    private int _index = -1;
    private ArrayList _tokens;
    private string _message;

    public string Source
    {
      get
      {
        return _source;
      }
      set
      {
        _source = value;
      }
    }
    public ArrayList Tokens
    {
      get
      {
        return _tokens;
      }
      set
      {
        _tokens = value;
      }
    }
    public string Message
    {
      get
      {
        return _message;
      }
      set
      {
        _message = value;
      }
    }

    /// <summary>
    /// Last token added by ReadAllTokens, readable within the assembly.
    /// </summary>
    internal Token _previousToken;

    public TokenReader(string src)
    {
      _tokens = new ArrayList();
      _source = src;
      _chars = _source == null ? null : _source.ToCharArray();

      // A null or empty source leaves Tokens empty and sets Message without reading.
      if (_source == null || _source.Length <= 0)
      {
        _message = "the source is empty.";
        return;
      }

      this.ReadAllTokens();
    }
    
    /// <summary>
    /// Returns the char step places past the cursor as an int, or -1 past the end; with _index -1
    /// and step 1 it returns the first char.
    /// </summary>
    public int LookupNextChar(int step)
    {
      int iLookeahead;
      if (_index + step < _source.Length)
      {
        iLookeahead = _chars[_index + step];
        return iLookeahead;
      }
      return -1;
    }

    public void MoveNextIndex(int step)
    {
      _index += step;
    }

    private void ReadAllTokens()
    {
      Token token;
      while ((token = ReadNextToken()) != null)
      {
        _previousToken = token;
        _tokens.Add(token);
      }
    }
		
    private Token ReadNextToken()
    {
      int iLookeahead = WhitespaceReader.Skip(this);
      if (iLookeahead == -1)
      {
        _message = null;
        return null;
      }
      Token token;

      // Operators
      if ((token = OperatorReader.Read(this, iLookeahead)) != null)
      {
        return token;
      }

      // Symbols
      if ((token = SymbolReader.Read(this, iLookeahead)) != null)
      {
        return token;
      }

      // Numerals
      if ((token = NumeralReader.Read(this, iLookeahead)) != null)
      {
        return token;
      }

      // Literals
      if ((token = LiteralReader.Read(this, iLookeahead)) != null)
      {
        return token;
      }

      // All other words
      if ((token = WordReader.Read(this, iLookeahead)) != null)
      {
        return token;
      }

      // The char after the cursor is the one no reader accepted; its position is reported counting
      // from zero.
      _message = "unexpected char: " + _chars[_index + 1] + "(" + _chars[_index + 1] + ") at " + (_index +1);
      return null;
    }
  }
}
