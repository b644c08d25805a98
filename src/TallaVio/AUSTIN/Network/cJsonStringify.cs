/*
 * Pretty-prints compact JSON text held in a char array, inserting newlines and indentation while
 * walking it one character at a time from a start position. process handles braces, brackets and
 * commas and copies every other character unchanged. An array whose first element is an object
 * goes to a nested instance in inner block mode. That instance stops when processSubBlockEnd finds
 * the ",},]," sequence, and pos reports where the outer pass resumes. Indentation is one tab per
 * level, or tabCount spaces per level when tabCount is nonzero.
 */
using System.Collections.Generic;

using TallaVio.AUSTIN.Development;

namespace TallaVio.AUSTIN.Network
{
    public class cJsonStringify
    {
        /// <summary>
        /// The closing sequence that ends a nested pass. Each comma gets a line break, and all but
        /// the last comma also drop one indent level.
        /// </summary>
        static readonly char[] SUB_BLOCK_END = { ',', '}', ',', ']' , ','};
        int m_cpos;
        int m_indent;
        bool m_no_break;
        bool m_inner_block_mode;
        int m_tabcount;
        char[] m_json_char;

        public int pos
        {
            get
            {
                return m_cpos;
            }
        }

        public cJsonStringify(int start_pos, char[] _json_char, int _indent = 0, bool _inner_block_mode = false, int tabCount = 0)
        {
            m_cpos = start_pos;
            m_json_char = _json_char;
            m_indent = _indent;
            m_tabcount = tabCount;
            m_inner_block_mode = _inner_block_mode;
        }

        /// <summary>
        /// Example: indent 2 with m_tabcount 4 writes 8 spaces; with m_tabcount 0 it writes 2 tabs.
        /// </summary>
        void tabChar(int indent, List<char> char_list)
        {
            for( int i = 0; i < indent; i++ )
            {
                if( m_tabcount == 0 )
                {
                    char_list.Add('\t');
                }
                else
                {
                    for( int j = 0; j < m_tabcount; j++ )
                    {
                        char_list.Add(' ');
                    }
                }
            }
        }

        bool processSubBlockEnd(List<char> njson)
        {
            // end of processing because reached EOP or other than current block processing
            if (m_inner_block_mode == false)
            {
                return false;
            }

            // At least one character must follow the five-character sequence. Nearer the end this
            // returns false, and the nested pass keeps going to the end of the input.
            if (m_cpos + SUB_BLOCK_END.Length >= m_json_char.Length)
            {
                return false;
            }

            int c = 0;
            foreach( char endc in SUB_BLOCK_END )
            {
                if( m_json_char[m_cpos + c] != endc )
                {
                    return false;
                }
                ++c;
            }
            
            // Trace for ",},]," at m_cpos: a comma, a line break, one level less and its indent;
            // then "}". Again a comma, a line break, one level less, indent, then "]". Finally a
            // comma and line break at that level. m_cpos ends just past the sequence.
            c = 0;
            foreach( char endc in SUB_BLOCK_END )
            {
                if( endc == ',' )
                {
                    var cs = m_json_char[m_cpos];       // ','

                    njson.Add(cs);
                    njson.Add('\n');
                    if (c < (SUB_BLOCK_END.Length - 1))
                    {
                        // put '},' or '],' or '}, (EOP)'
                        m_indent--;
                    }
                    tabChar(m_indent, njson);

                    m_cpos++;
                }
                else
                {
                    var cs = m_json_char[m_cpos];

                    njson.Add(cs);
                    m_cpos++;
                }

                ++c;
            }
            
            return true;
        }

        // 文字列に改行・インデント付加
        public char[] process()
        {
            const char cr = '\n';

            List<char> char_list = new List<char>();

            // m_cpos is an instance field, so after the loop pos tells a parent pass where this
            // one stopped.
            while ( m_cpos < m_json_char.Length )
            {
                char c = m_json_char[m_cpos];

                if ( c == '{' )
                {
                    // An empty object stays as {} on one line with no change of level; the bounds
                    // check keeps the look-ahead inside the array.
                    if (m_cpos + 1 < m_json_char.Length && m_json_char[m_cpos + 1] == '}')
                    {
                        // empty ( '{}' )
                        char_list.Add(c);
                        ++m_cpos;
                        c = m_json_char[m_cpos];
                        char_list.Add(c);
                    }
                    else if (m_cpos - 1 >= 0 && m_json_char[m_cpos - 1] == ':')
                    {
                        // After a key's colon, the brace stays on the key's line and the content
                        // starts one level deeper on the next line.
                        char_list.Add(c);
                        char_list.Add(cr);
                        m_indent++;
                        tabChar(m_indent, char_list);
                    }
                    else
                    {
                        // At the very start, or after a comma or [, the brace goes on its own
                        // line. Example: {"a":1} comes out as a newline, then {, then "a":1 one
                        // level in, then } back at level zero, then a newline.
                        char_list.Add(cr);
                        tabChar(m_indent, char_list);
                        char_list.Add(c);
                        char_list.Add(cr);
                        m_indent++;
                        tabChar(m_indent, char_list);
                    }
                }
                else if ( c == '}' )
                {
                    // The level drops before the closing brace is written, so the brace lines up
                    // with the line that opened it.
                    m_indent--;
                    char_list.Add(cr);
                    tabChar(m_indent, char_list);
                    // When a comma follows, c is switched to it and m_cpos advanced, so brace and
                    // comma are written together, and the lines below add the comma and the break.
                    if (m_cpos + 1 < m_json_char.Length && m_json_char[m_cpos + 1] == ',')
                    {
                        char_list.Add(c);
                        ++m_cpos;
                        c = m_json_char[m_cpos];

                        // In a nested pass, the comma after } may start the closing sequence;
                        // processSubBlockEnd then writes and consumes it, and this pass ends.
                        if (m_inner_block_mode == true && true == processSubBlockEnd(char_list))
                        {
                            // end of processing loop because must process
                            break;
                        }
                    }
                    char_list.Add(c);
                    char_list.Add(cr);
                    tabChar(m_indent, char_list);
                }
                else if ( c == ',' )
                {
                    if (true == processSubBlockEnd(char_list))
                    {
                        // end of processing loop because must process
                        break;
                    }

                    char_list.Add(c);
                    if ( m_no_break == false )
                    {
                        // No line break before a }, because the } branch writes its own.
                        if (m_cpos + 1 < m_json_char.Length && m_json_char[m_cpos + 1] == '}')
                        {
                        }
                        else
                        {
                            char_list.Add(cr);
                            tabChar(m_indent, char_list);
                        }
                    }
                }
                else if (c == '[')
                {
                    if (m_cpos + 1 < m_json_char.Length && m_json_char[m_cpos + 1] == '{')
                    {
                        char_list.Add(c);
                        // An array of objects is handled by a nested pass starting at its first
                        // '{', one indent level deeper with the same indent width. The nested
                        // result is appended to what came before.
                        var js = new cJsonStringify(m_cpos + 1, this.m_json_char, m_indent + 1, true, m_tabcount);
                        // The nested pass returns only its own text, which is appended after the [
                        // already in char_list.
                        char[] subdata = js.process();
                        string workstr = new string(char_list.ToArray());

                        workstr += new string(subdata);

                        char_list.Clear();
                        foreach (var v in workstr.ToCharArray())
                        {
                            char_list.Add(v);
                        }

                        // js.pos is just past what the nested pass used; subtracting one cancels
                        // the m_cpos++ at the bottom of the loop.
                        m_cpos = js.pos - 1;
                    }
                    else if (m_cpos + 1 < m_json_char.Length && m_json_char[m_cpos + 1] == ']')
                    {
                        // empty ( '[]' )
                        char_list.Add(c);
                        ++m_cpos;
                        c = m_json_char[m_cpos];
                        char_list.Add(c);
                    }
                    else if (m_cpos - 1 >= 0 && m_json_char[m_cpos - 1] == ':')
                    {
                        char_list.Add(c);
                        char_list.Add(cr);
                        m_indent++;
                        tabChar(m_indent, char_list);
                    }
                    else
                    {
                        char_list.Add(cr);
                        tabChar(m_indent, char_list);
                        char_list.Add(c);
                        char_list.Add(cr);
                        m_indent++;
                        tabChar(m_indent, char_list);
                    }
                }
                else if (c == ']')
                {
                    // Closing brackets follow the same rules as closing braces, including the
                    // check for the closing sequence in a nested pass.
                    m_indent--;
                    char_list.Add(cr);
                    tabChar(m_indent, char_list);
                    if (m_cpos + 1 < m_json_char.Length && m_json_char[m_cpos + 1] == ',')
                    {
                        char_list.Add(c);
                        ++m_cpos;
                        c = m_json_char[m_cpos];

                        if (m_inner_block_mode == true && true == processSubBlockEnd(char_list))
                        {
                            // end of processing loop because must process
                            break;
                        }
                    }
                    char_list.Add(c);
                    char_list.Add(cr);
                    tabChar(m_indent, char_list);
                }
                else
                {
                    char_list.Add(c);
                }

                m_cpos++;
            }
            return char_list.ToArray();
        }
    }
}
