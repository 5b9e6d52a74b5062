/*
 * Carries a show request's key, with an optional index or data context, to the window handler,
 * which writes back the opened window index or the dialog result.
 */
namespace WOP
{
  using System;
  
  public class ShowOperationEventArgs : KeyEventArgs
  {
      public ShowOperationEventArgs(string key)
          : base(key)
      {
          Index = -1;
      }

      public object DataContext
      {
          get; 
          private set;
      }

      public ShowOperationEventArgs(string key, int index)
          : base(key)
      {
          Index = index;
      }     

      public ShowOperationEventArgs(string key, object dataContext)
          : base(key)
      {
          DataContext = dataContext;
      }

      /// <summary>
      /// Stays null unless a dialog handler sets it; ShowDialog returns this value.
      /// </summary>
      public bool? Result
      {
          get; 
          set;
      }

      public int Index
      {
          get;
          set;
      }
  }
}
