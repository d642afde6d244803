/*
 * Pools objects of type T. ActiveObject hands out an inactive object, creating one through the
 * Generator only when none is left. ReturnObject moves it back and informs the optional returner.
 * Update applies an action to every active object.
 */
using System.Collections.Generic;
using UnityEngine;


public abstract class Returner<T> {
	
	public abstract void OnReturn(T obj);
}

class CM3ObjectPool<T> {
	
	public CM3ObjectPool(Generator<T> generator) {
		active = new List<T>();
		inactive = new LinkedList<T>();
		
		gen = generator;
	}
	
	public T ActiveObject() {
		if (inactive.Count == 0) {
			inactive.AddFirst(gen.GenerateObject());
		}
		
		T result = inactive.First.Value;
		inactive.RemoveFirst();
		active.Add(result);
		
		return result;
	}
	
	public void ReturnObject(T obj) {
		active.Remove(obj);
		// Returns go to the back while ActiveObject takes from the front, so the earliest returned
		// object is reused first.
		inactive.AddLast(obj);
		
		if (returner != null) {
			returner.OnReturn(obj);
		}
	}
	
	public void ReturnAll() {
		List<T> activeBackup = new List<T>(active);
		foreach (var obj in activeBackup) {
			ReturnObject(obj);
		}
	}
	
	public int ActiveCount {
		get { return active.Count; }
	}
	
	public int InactiveCount {
		get { return inactive.Count; }
	}
	
	public void Update(UpdateAction<T> action) {
        // Works on a copy, so an action that returns objects cannot disturb the loop.
        T[] array = new T[ActiveCount];
        active.CopyTo(array);
        foreach(var obj in array) {
            action.Update(obj);
        }
	}
	
	private List<T> active;
	private LinkedList<T> inactive;
	
	private Generator<T> gen;

	public Returner<T> returner;
}
