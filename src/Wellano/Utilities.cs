/*
 * General helpers: a descending comparer, a list-derived queue that drops its oldest items past a
 * set size, an IDisposable base whose hooks run once, event wrappers whose Subscribe returns an
 * IDisposable that removes the handler, null-tolerant Action calls, and string extensions that
 * wrap text in rich-text tags. The pieces build on each other: PriorityEvent keeps one Event per
 * priority in a SortedList ordered by DescComparer, and each Event hands out an Unsubscriber whose
 * action runs through Disposable's once-only Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections;
 
 
 
namespace Wellano
{
    #region class DescComparer<T>
    public class DescComparer<T> : IComparer<T>
    {
        /// <summary>
        /// Swapping the arguments reverses the default order: Compare(1, 5) returns
        /// Default.Compare(5, 1), which is positive, so 5 sorts before 1.
        /// </summary>
        public int Compare(T a, T b)
        {
            // 降順にする
            return System.Collections.Generic.Comparer<T>.Default.Compare(b, a);
        }
    }
    #endregion

    #region class FixedSizeQueue<T>
    /// <summary>
    /// <para>指定した数だけ指定した値を保持できるキュー</para>
    /// </summary>
    public class FixedSizeQueue<T> : List<T>
    {
        /// <summary>
        /// キューの要素
        /// </summary>
        private List<T> queue;
        /// <summary>
        /// <para>キューのサイズ取得用プロパティ</para>
        /// <para>Listの要素数を使用すると0~size数値が変化するため、変数を用意</para>
        /// </summary>
        private int count;
        /// <summary>
        /// <para>キューのサイズ</para>
        /// <para>保持する値の数を指定する</para>
        /// </summary>
        private int size = 50;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FixedSizeQueue() { queue = new List<T>(); count = 0; }

        /// <summary>
        /// <para>コンストラクタ</para>
        /// <para>キューのサイズを指定する</para>
        /// <para>指定しなければデフォルトで50</para>
        /// </summary>
        /// <param name="size">
        /// <para>キューのサイズ</para>
        /// <para>保持しておきたい値の数を指定する</para>
        /// </param>
        public FixedSizeQueue(int size) { queue = new List<T>(); count = 0; this.size = size; }

        /// <summary>
        /// <para>インデクサ</para>
        /// <para>queueのi番目の要素を返す</para>
        /// </summary>
        /// <param name="i">
        /// <para>index番号</para>
        /// </param>
        /// <returns>
        /// queueのi番目の要素を返す
        /// </returns>
        public T this[int i] { get { return queue[i]; } }

        /// <summary>
        /// <para>キューのサイズ取得用プロパティ</para>
        /// <para>Listの要素数を使用すると0~size数値が変化するため、変数を用意</para>
        /// </summary>
        public new int Count { get { return count; } }

        /// <summary>
        /// <para>キューのサイズ</para>
        /// <para>保持する値の数を指定する</para>
        /// </summary>
        public int Size
        {
            get { return size; }
            set
            {
                // Setting a size discards every held item, even when the new size is larger than
                // the old one.
                queue.Clear();
                count = 0;
                size = value;
            }
        }

        /// <summary>
        /// <para>クラスをキューで利用できるようにするメソッド</para>
        /// </summary>
        /// <param name="obj">
        /// <para>キュー登録するデータ</para>
        /// </param>
        public new void Enqueue(T obj)
        {
            // The oldest items are dropped from the front until there is room: with size 3 holding
            // a, b, c, Enqueue(d) removes a and leaves b, c, d with Count still 3.
            while (queue.Count >= size)
            {
                queue.RemoveAt(0);
                // count changes with every removal and add, so it stays equal to the inner list's
                // count.
                count--;
            }

            // Items go only into the private list and the List<T> base storage stays untouched, so
            // inherited members not hidden here, such as Add or Contains, don't see them.
            queue.Add(obj);
            count++;
        }
    }
    #endregion

    #region class Disposable
    /// <summary>
    /// Unmanaged Dispose 抽象クラス
    /// </summary>
    public abstract class Disposable : IDisposable
    {
        /// <summary>
        /// Dispose した
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Managed を解放する
        /// </summary>
        protected abstract void DisposeManaged();

        /// <summary>
        /// Unmanaged を解放する
        /// </summary>
        protected abstract void DisposeUnmanaged();

        /// <summary>
        /// Dispose する
        /// </summary>
        public void Dispose()
        {
            // This is the only call to Dispose(bool), so disposing is always true and
            // DisposeManaged runs on the first Dispose.
            Dispose(true);
        }
        /// <summary>
        /// 非 abstract の Dispose を実行する
        /// </summary>
        /// <param name="disposing">Dispose した</param>
        private void Dispose(bool disposing)
        {
            // Once a Dispose has completed, the flag is set and later calls do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // マネージリソースを解放
                    DisposeManaged();
                }

                // Unmanaged な Dispose を行う
                DisposeUnmanaged();

                // The flag is set after both hooks, so if one throws it stays false and a later
                // Dispose runs both hooks again.
                disposedValue = true;
            }
        }
    }
    #endregion

    #region class Unsubscriber
    /// <summary>
    /// 登録解除用の Disposable クラス
    /// </summary>
    public class Unsubscriber : Disposable
    {
        Action unsubscribeMethod;
        /// <summary>
        /// イベント登録解除時の処理を設定
        /// </summary>
        /// <param name="unsubscribeMethod">登録解除時に実行する処理</param>
        private Unsubscriber(Action unsubscribeMethod)
        {
            this.unsubscribeMethod = unsubscribeMethod;
        }

        /// <summary>
        /// Event Unsusbscriber の作成
        /// </summary>
        /// <param name="unsubscribeMethod">登録解除時に実行する処理</param>
        /// <returns></returns>
        public static IDisposable Create(Action unsubscribeMethod)
        {
            // The constructor is private, so this factory is the only way to get an instance, and
            // it hands it out typed as IDisposable.
            return new Unsubscriber(unsubscribeMethod);
        }

        /// <summary>
        /// Managed を解放する
        /// </summary>
        protected override void DisposeManaged()
        {
            // This runs through Disposable's guard, so disposing the same token twice calls the
            // action once.
            unsubscribeMethod.Invoke();
        }

        /// <summary>
        /// Unmanaged を解放する
        /// </summary>
        protected override void DisposeUnmanaged()
        {
        }
    }
    #endregion

    #region class Event<TArgs>
    /// <summary>
    /// 登録・解除の処理にラムダ式を利用可能
    /// </summary>
    /// <typeparam name="TArgs"></typeparam>
    public class Event<TArgs> where TArgs : EventArgs
    {
        /// <summary>
        /// Declared private, so outside code can reach it only through Subscribe and Invoke.
        /// </summary>
        event EventHandler<TArgs> e = null;

        /// <summary>
        /// イベントを登録する処理
        /// </summary>
        /// <param name="handler">登録するイベント処理</param>
        /// <returns>登録解除用ハンドラ</returns>
        public IDisposable Subscribe(EventHandler<TArgs> handler)
        {
            // Subscribing the same handler twice adds it twice; each returned token's -= removes
            // one occurrence, per standard delegate removal.
            e += handler;
            return Unsubscriber.Create(() =>
            {
                e -= handler;
            });
        }

        public void Invoke(object sender,TArgs arg)
        {
            // With no handlers e is null and the call does nothing.
            e?.Invoke(sender, arg);
        }
    }
    #endregion

    #region class PriorityEvent
    /// <summary>
    /// <para>優先順位が存在するイベント</para>
    /// <para>優先順位の数値が高いほど先に実行される</para>
    /// </summary>
    /// <typeparam name="TArgs"></typeparam>
    public class PriorityEvent<TArgs> where TArgs : EventArgs
    {
        /// <summary>
        /// <para>入力された優先順位の数値とイベントのセットをソートして保管する変数</para>
        /// <para>keyとなる優先順位の数値が高いほど早く実行される</para>
        /// </summary>
        private SortedList<int, Event<TArgs>> wellanoEventSortedList;

        /// <summary>
        /// <para>コンストラクタ</para>
        /// <para>Priorityを扱うクラスのため、要素追加後の自動ソートと降順を保証してくれるSortedListを作成</para>
        /// </summary>
        public PriorityEvent()
        {
            // DescComparer makes Values enumerate from the highest key, so handlers at priority 10
            // run before 0, and 0 before -5.
            wellanoEventSortedList = new SortedList<int, Event<TArgs>>(new DescComparer<int>());
        }

        /// <summary>
        /// イベントを登録する処理
        /// </summary>
        /// <param name="handler">登録するイベント処理</param>
        /// <returns>登録解除用ハンドラ</returns>
        public IDisposable Subscribe(EventHandler<TArgs> handler, int priority = 0)
        {
            // キー値(優先度)の値が存在するか
            if (wellanoEventSortedList.ContainsKey(priority))
            {
                // イベントを登録
                return wellanoEventSortedList[priority].Subscribe(handler);
            }
            else
            {
                // 初回のみイベントを登録できるようにする
                wellanoEventSortedList.Add(priority, new Event<TArgs>());
                // The Event for a priority is created on its first subscription and stays in the
                // list after all its handlers are disposed, where invoking it does nothing.
                return wellanoEventSortedList[priority].Subscribe(handler);
            }
        }

        /// <summary>
        /// イベントを実行する処理
        /// </summary>
        public void Invoke(object sender, TArgs arg)
        {
            // Handlers at one priority run in the order they subscribed: A at 0, then B at 5, then
            // C at 0 run as B, A, C. Subscribing at a new priority from a handler during this loop
            // changes the SortedList, and its enumerator then throws InvalidOperationException.
            foreach (var eachEvent in wellanoEventSortedList.Values)
            {
                eachEvent.Invoke(sender, arg);
            }
        }
    }
    #endregion

    #region Action.SafeInvoke(...)
    public static class ActionSafeInvoke
    {
        /// <summary>
        /// Action拡張。nullを許容したAction実行
        /// </summary>
        public static void SafeInvoke(this Action action)
        {
            // A null action is skipped, so optional callbacks need no null check at the call site.
            action?.Invoke();
        }

        /// <summary>
        /// Action拡張。nullを許容したAction<T>実行
        /// </summary>
        public static void SafeInvoke<T1>(this Action<T1> action, T1 t1)
        {
            action?.Invoke(t1);
        }

        /// <summary>
        /// Action拡張。nullを許容したAction<T1,T2>実行
        /// </summary>
        public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 t1, T2 t2)
        {
            action?.Invoke(t1, t2);
        }

        /// <summary>
        /// Action拡張。nullを許容したAction<T1,T2,T3>実行
        /// </summary>
        public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> action, T1 t1, T2 t2, T3 t3)
        {
            action?.Invoke(t1, t2, t3);
        }
    }
    #endregion

    #region String.ColorHoge()
    public static class StringColor
    {
        /// <summary>
        /// 指定した文字列に<color=指定した色></color>を付ける
        /// </summary>
        public static string Color(this string str, string color)
        {
            // The text and color are inserted as given with no escaping, so any tags already
            // inside str pass through into the result.
            return $"<color={color}>{str}</color>";
        }
        /// <summary>
        /// 指定した文字列を赤く
        /// </summary>
        public static string ColorRed(this string str)
        {
            // Wrappers nest in call order: calling ColorRed and then Bold puts the bold tag
            // outside the color tag.
            return Color(str, "red");
        }
        /// <summary>
        /// 指定した文字列を緑に
        /// </summary>
        public static string ColorGreen(this string str)
        {
            return Color(str, "green");
        }
        /// <summary>
        /// 指定した文字列を青に
        /// </summary>
        public static string ColorBlue(this string str)
        {
            return Color(str, "blue");
        }
        /// <summary>
        /// 指定した文字列を黄に
        /// </summary>
        public static string ColorYellow(this string str)
        {
            return Color(str, "yellow");
        }
        /// <summary>
        /// 指定した文字列を橙に
        /// </summary>
        public static string ColorOrange(this string str)
        {
            return Color(str, "orange");
        }
        /// <summary>
        /// 指定した文字列を通信の送信色に
        /// </summary>
        public static string ColorNetworkSend(this string str)
        {
            // Send and receive colors are defined through ColorBlue and ColorYellow, so changing
            // those also changes the network text colors.
            return ColorBlue(str);
        }
        /// <summary>
        /// 指定した文字列を通信の受信色に
        /// </summary>
        public static string ColorNetworkReceive(this string str)
        {
            return ColorYellow(str);
        }
    }
    #endregion

    #region String.BoldItalic...()
    public static class StringEffect
    {
        /// <summary>
        /// 指定した文字列に<b></b>を付ける
        /// </summary>
        public static string Bold(this string str)
        {
            // Bold and Italic can be chained, each adding its pair of tags outside whatever the
            // string already holds.
            return $"<b>{str}</b>";
        }
        /// <summary>
        /// 指定した文字列に<i></i>を付ける
        /// </summary>
        public static string Italic(this string str)
        {
            return $"<i>{str}</i>";
        }
    }
    #endregion

    #region String.Resize...()
    public static class StringSize
    {
        /// <summary>
        /// 指定した文字列に<size=指定したサイズ></size>を付ける
        /// </summary>
        public static string Resize(this string str, int size)
        {
            // Any int is accepted, including 0 or negatives, and is written into the tag as given.
            return $"<size={size}>{str}</size>";
        }
        /// <summary>
        /// 指定した文字列をサイズ11に
        /// </summary>
        public static string SizeMedium(this string str)
        {
            return Resize(str, 11);
        }
        /// <summary>
        /// 指定した文字列をサイズ9に
        /// </summary>
        public static string SizeSmall(this string str)
        {
            return Resize(str, 9);
        }
        /// <summary>
        /// 指定した文字列をサイズ16に
        /// </summary>
        public static string SizeLarge(this string str)
        {
            return Resize(str, 16);
        }
    }
    #endregion
}
