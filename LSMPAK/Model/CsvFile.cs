/*
 * Converts between a CSV text file and a list of rows, each row a list of field strings. Write
 * joins each row's fields with commas. It quotes a field that holds a line break, a comma or a
 * double quote, and doubles any quote inside it. Read discards the first line and rebuilds rows
 * with a per-character state machine driven by the DQFlag enum, which lets a quoted field continue
 * across physical lines. Both methods default to UTF-8 and turn any exception into a failure
 * result (false or null) instead of throwing. The two are not exact inverses: Read skips the
 * header line, and it turns a blank line into a row with one empty field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace LSMPAK.Model
{
    public class CsvFile
    {
        // 初期化用定数
        private readonly Encoding DefaultEncoding = Encoding.UTF8;
        /// <summary>
        /// Field delimiter. Write puts it between fields; Read ends a field on it unless a quoted
        /// field is still open.
        /// </summary>
        private readonly char Separator = ',';
        /// <summary>
        /// Quote character. Write doubles it inside a field and wraps the field in it; Read drops
        /// single quotes and keeps the second quote of a doubled pair.
        /// </summary>
        private readonly char DQ = '"';
        /// <summary>
        /// Line break that Read puts into a field in place of a vertical tab, and between the
        /// physical lines of a multi-line quoted field.
        /// </summary>
        private readonly string NewLine = Environment.NewLine;

        /// <summary>
        /// Write replaces each vertical tab in a field with Environment.NewLine before the quoting
        /// test, so such a field is always written quoted and spread over several lines.
        /// </summary>
        private readonly string VerticalTab = "\v";

        /// <summary>
        /// Characters that Read maps to NewLine when they appear inside a line. ReadLine already
        /// splits on carriage return and line feed, so in practice only the vertical tab reaches
        /// this check.
        /// </summary>
        private readonly char[] AsNewLine = new char[] { '\r', '\n', '\v' };

        /// <summary>
        /// ファイル書き込み
        /// </summary>
        /// <param name="filePath">保存先ファイルパス</param>
        /// <param name="records">文字列の二重リスト</param>
        /// <param name="encoding">文字エンコード（デフォルトはUTF-8）</param>
        /// <returns>成功したらtrue、失敗したらfalse</returns>
        public bool Write(string filePath, List<List<string>> records, Encoding encoding = null)
        {
            // 二重リストがない場合は処理を行わない
            if (records == null || filePath == null)
            {
                // A null row list or a null path fails before the file is opened, so an existing
                // file is left untouched.
                return false;
            }

            // エンコーディングが指定されていない場合はデフォルトのエンコーディングを取得
            if (encoding == null)
            {
                encoding = DefaultEncoding;
            }

            // The file is created or overwritten, because append is false. Any exception while
            // opening or writing becomes a false return instead of propagating.
            try
            {
                // ファイル書き込み
                using (var writer = new StreamWriter(filePath, false, encoding))
                {
                    foreach (var record in records)
                    {
                        // レコードがない場合は改行のみ
                        if (record == null || record.Count() <= 0)
                        {
                            // A null or empty row still takes one line, so row positions are kept.
                            // Read turns such a line back into a row holding one empty string.
                            writer.WriteLine();
                            continue;
                        }

                        // 行内のフィールドを順に追加
                        var builder = new StringBuilder();
                        // first suppresses the separator before the first field, so n fields yield
                        // n-1 commas.
                        bool first = true;
                        foreach (var field in record)
                        {
                            // 区切り文字追加
                            if (!first)
                            {
                                builder.Append(Separator);
                            }

                            first = false;

                            // フィールド文字列の処理
                            var edited = field?.Replace(VerticalTab, Environment.NewLine);
                            // A null field appends nothing, so it is written the same as an empty
                            // string: the row a, null, b becomes a,,b.
                            if (edited != null)
                            {
                                // フィールド文字列にダブルクォーテーションを含む場合にはエスケープ
                                var dq = DQ.ToString();
                                // Quotes are doubled before the quoting test. For example, a"b
                                // becomes a""b and then, because it now contains a quote, "a""b".
                                edited = edited.Replace(dq, dq + dq);
                                // A comma alone is enough to trigger quoting: x,y is written as
                                // "x,y".
                                if (edited.Contains(Environment.NewLine) || edited.Contains(Separator) || edited.Contains(DQ))
                                {
                                    // 改行あり、区切り文字あり、ダブルクォーテーションあり
                                    // フィールド文字列をダブルクォーテーションで囲んで挿入
                                    edited = DQ.ToString() + edited + DQ.ToString();
                                }
                            }

                            builder.Append(edited);
                        }

                        // 改行挿入
                        writer.WriteLine(builder.ToString());
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            // True only after every row has been written and the writer has been disposed.
            return true;
        }

        /// <summary>
        /// ファイル読み込み
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="encoding">文字エンコード（デフォルトはUTF-8）</param>
        /// <returns>文字列の二重リスト、エラーが発生したらnull</returns>
        public List<List<string>> Read(string filePath, Encoding encoding = null)
        {
            // パスがないか、指定パスのファイルが存在しない場合は終了
            if (filePath == null || !File.Exists(filePath))
            {
                // A null path or a missing file returns null without any exception, which is the
                // same result as a parse failure.
                return null;
            }

            // エンコーディングが指定されていない場合はデフォルトのエンコーディングを取得
            if (encoding == null)
            {
                encoding = DefaultEncoding;
            }

            // 戻り値用リストを宣言
            var results = new List<List<string>>();

            // The first line is read and discarded as a header before the loop, so a one-line file
            // gives an empty list, not null. The state (flag, fields, field) lives outside the
            // loop because a quoted field may span several physical lines.
            try
            {
                // ファイル読み込み
                using (var reader = new StreamReader(filePath, encoding))
                {
                    // データクォートのフラグ
                    var flag = DQFlag.Neutral;

                    // 行の各フィールドを文字列のリストで表現したもの
                    var fields = new List<string>();

                    // フィールド揃え値
                    var field = new StringBuilder();

                    // ヘッダ行を読み込み
                    reader.ReadLine();

                    // ファイル最後まで処理を続ける
                    while (!reader.EndOfStream)
                    {
                        // 行読み込み
                        var line = reader.ReadLine();

                        // The order of checks below matters. The separator test runs before any
                        // state update, and the append decision uses the flag as it was before
                        // this character.
                        for (int i = 0; i < line.Length; i++)
                        {
                            // 文字取得
                            char c = line[i];
                            // A comma ends the field unless a quoted field is open. After a
                            // closing quote (SurroundedEnd) it does end the field, so the line
                            // "a,b",c gives the fields a,b and c.
                            if (c == Separator && flag != DQFlag.SurroundedStart)
                            {
                                // 区切り文字でフィールドが終わる
                                flag = DQFlag.Neutral;

                                // フィールド終了
                                fields.Add(field.ToString());
                                field.Clear();
                                continue;
                            }

                            // A quote is appended here only when the flag is SurroundedEnd, which
                            // makes the second quote of a doubled pair literal. A quote inside an
                            // unquoted field is dropped, so ab"c reads as abc.
                            if (AsNewLine.Contains(c))
                            {
                                // 改行コード
                                field.Append(NewLine);
                            }
                            else if (c != DQ || flag == DQFlag.SurroundedEnd)
                            {
                                // ダブルクォーテーション以外の文字または、それがエスケープされたダブルクォーテーションなら
                                // フィールドに文字追加
                                field.Append(c);
                            }

                            // ダブルクォーテーションの囲みチェック
                            switch (flag)
                            {
                                // Only the first character of a field decides whether the field is
                                // quoted. NotSurrounded has no case, so later characters leave
                                // that state unchanged.
                                case DQFlag.Neutral:
                                    // まだフィールドに文字がなければダブルクォーテーションの囲み開始とみなす
                                    flag = c == DQ ? DQFlag.SurroundedStart : DQFlag.NotSurrounded;
                                    break;

                                case DQFlag.SurroundedStart:
                                    // Inside quotes, ordinary characters leave the state at
                                    // SurroundedStart; continue moves to the next character just
                                    // as break would here.
                                    if (c != DQ)
                                    {
                                        continue;
                                    }

                                    // エスケープされたダブルクォーテーションか文字列外のダブルクォーテーション
                                    flag = DQFlag.SurroundedEnd;
                                    // A quote inside a quoted field stays ambiguous until the next
                                    // character. Another quote makes it an escaped quote; a comma
                                    // or the end of the line makes it the closing quote.
                                    break;

                                case DQFlag.SurroundedEnd:
                                    // エスケープされたダブルクォーテーション
                                    flag = DQFlag.SurroundedStart;
                                    // Reached on the character after a SurroundedEnd quote; if
                                    // that character was a quote, it was already appended above.
                                    // Trace of "a""b": the first quote opens the field, a is
                                    // appended, the next quote moves to SurroundedEnd, the
                                    // following quote is appended and returns to SurroundedStart,
                                    // b is appended, and the final quote closes the field.
                                    break;
                            }
                        }

                        // The line ended inside open quotes, so a NewLine is added and the field
                        // carries on into the next line instead of closing the row.
                        if (flag == DQFlag.SurroundedStart)
                        {
                            // ダブルクォーテーションが閉じられていなければフィールド途中で改行しているとみなして改行追加
                            field.Append(NewLine);
                        }
                        else
                        {
                            // 行を終了
                            flag = DQFlag.Neutral;

                            // フィールドを行に追加
                            fields.Add(field.ToString());

                            // 行を戻り値のリストに追加
                            results.Add(fields);

                            // 次の行のフィールド準備
                            fields = new List<string>();
                            // The builder is reused for the next row. A blank line outside quotes
                            // still yields a row with one empty field, and a trailing comma yields
                            // a trailing empty field.
                            field.Clear();
                        }
                    }

                    // ファイル終端到達でもダブルクォーテーションが閉じきれていなければ例外扱い
                    if (flag == DQFlag.SurroundedStart)
                    {
                        // If the end of the file is reached with quotes still open, every row
                        // already parsed is discarded and null is returned.
                        return null;
                    }
                }
            }
            catch (Exception)
            {
                // Read and decoding errors also give null, so callers cannot tell them apart from
                // a missing file.
                return null;
            }

            return results;
        }

        /// <summary>
        /// ダブルクォーテーションの囲みフラグ
        /// </summary>
        private enum DQFlag
        {
            /// <summary>
            /// 無し
            /// </summary>
            Neutral = 0,

            /// <summary>
            /// 囲み開始
            /// </summary>
            SurroundedStart = 1,

            /// <summary>
            /// 囲み終了
            /// </summary>
            SurroundedEnd = 2,

            /// <summary>
            /// 囲みなし
            /// </summary>
            NotSurrounded = 3,
        }
    }

}
