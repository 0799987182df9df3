#!/usr/bin/python3
# Case-insensitive folder, standing in for Windows' case-insensitive file system: a FUSE
# passthrough (python3-fusepy) that stores every name lower-cased in a backing folder, so
# "Foo.TIF", "foo.tif" and "FOO.TIF" are one file. Names already in the backing folder should be
# lower-case (others are unreachable).
# Usage: /usr/bin/python3 stubs/casefs.py [-f] <backing-dir> <mountpoint>
#   without -f: returns once the folder is mounted (the FUSE process stays in the background);
#   with -f: stays in the foreground until unmounted.
# Unmount: fusermount -u <mountpoint>. Only the mounting user can use it (no allow_other needed).
import errno, os, sys
try:
    from fusepy import FUSE, Operations
except ImportError:
    from fuse import FUSE, Operations

class CaseFS(Operations):
    use_ns = True
    def __init__(self, root): self.root = os.path.realpath(root)
    def __call__(self, op, *args):
        if op in ('rename', 'link'):     # (new/old path, path): both inside the folder
            args = (self._p(args[0]), self._p(args[1])) + args[2:]
        elif args and isinstance(args[0], str):
            args = (self._p(args[0]),) + args[1:]
        return super().__call__(op, *args)
    def _p(self, path): return os.path.join(self.root, path.lower().lstrip('/'))
    def getattr(self, p, fh=None):
        st = os.lstat(p)
        d = {k: getattr(st, k) for k in ('st_mode', 'st_nlink', 'st_uid', 'st_gid', 'st_size', 'st_ino', 'st_blocks')}
        d.update(st_atime=st.st_atime_ns, st_mtime=st.st_mtime_ns, st_ctime=st.st_ctime_ns)
        return d
    def readdir(self, p, fh): return ['.', '..'] + os.listdir(p)
    def access(self, p, mode):
        if not os.access(p, mode): raise OSError(errno.EACCES, p)
    def statfs(self, p):
        sv = os.statvfs(p)
        return {k: getattr(sv, k) for k in ('f_bavail', 'f_bfree', 'f_blocks', 'f_bsize', 'f_favail',
                                            'f_ffree', 'f_files', 'f_flag', 'f_frsize', 'f_namemax')}
    def readlink(self, p): return os.readlink(p)
    def symlink(self, p, source): os.symlink(source, p)
    def link(self, p, source): os.link(source, p)
    def rename(self, old, new): os.rename(old, new)
    def mkdir(self, p, mode): os.mkdir(p, mode)
    def mknod(self, p, mode, dev): os.mknod(p, mode, dev)
    def rmdir(self, p): os.rmdir(p)
    def unlink(self, p): os.unlink(p)
    def chmod(self, p, mode): os.chmod(p, mode)
    def chown(self, p, uid, gid): os.lchown(p, uid, gid)
    def utimens(self, p, times=None): os.utime(p, ns=times) if times else os.utime(p)
    def truncate(self, p, length, fh=None): os.truncate(p, length)
    def open(self, p, flags): return os.open(p, flags)
    def create(self, p, mode, fi=None): return os.open(p, os.O_RDWR | os.O_CREAT, mode)
    def read(self, p, size, offset, fh): return os.pread(fh, size, offset)
    def write(self, p, data, offset, fh): return os.pwrite(fh, data, offset)
    def flush(self, p, fh): return 0
    def fsync(self, p, datasync, fh): os.fsync(fh)
    def release(self, p, fh): os.close(fh)

if __name__ == '__main__':
    fg = '-f' in sys.argv
    backing, mountpoint = [a for a in sys.argv[1:] if a != '-f']
    # No attribute/name caching: one file reached under several spellings must not look stale.
    FUSE(CaseFS(backing), mountpoint, foreground=fg, attr_timeout=0, entry_timeout=0, fsname='casefs')
